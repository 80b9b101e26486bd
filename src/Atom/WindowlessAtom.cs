using System.Collections.Generic;
using System.Drawing;

namespace PelteMex.Atom
{
	/// <summary>
	/// The WindowlessAtom is an atom that does not have an HWND. WindowlessAtoms have special methods,
	/// WindowlessAtom.DrawWindowless and WindowlessAtom.SetOcclusion, which give atom developers direct
	/// control over the painting of the input layer.
	/// </summary>
	public abstract class WindowlessAtom : AtomOpen
	{
		/// <summary>
		/// The current occlusion type for this atom.
		/// </summary>
		private OcclusionType _occlusion;

		public WindowlessAtom(MainWindow mainWindow)
			: base(mainWindow)
		{
			// The state starts at None, so a first report of no occlusion raises no
			// OnUpdateOcclusion call.
			_occlusion = OcclusionType.None;
		}

		/// <summary>
		/// This method is called when this atom needs to be drawn onto the input layer.
		/// </summary>
		/// <param name="screenG">The Graphics object used to draw this atom.</param>
		public void DrawWindowless(Graphics screenG)
		{
			// The public entry point only forwards to the protected virtual, so subclasses change
			// the drawing and not the way callers reach it.
			OnDrawWindowless(screenG);
		}

		/// <summary>
		/// A visual (or atom that behaves as one) that overlaps this atom will call this method with the occlusion information.
		/// This method calls the internal methods SetOcclusionType and OnSetOverlay.
		/// </summary>
		/// <param name="occludes">The atom information on occlusion.</param>
		public void SetOcclusion(List<WAOcclusion> occludes)
		{
			// The occlusion type is always updated, even for atoms that do not support overlays.
			// Only the overlay notification depends on SupportsOverlay.
			SetOcclusionType(occludes);
			if (!this.SupportsOverlay)
				return;

			// Overlay data is passed only after the occlusion type is already current, so an
			// override can read the new state.
			OnSetOverlay(occludes);
		}

		/// <summary>
		/// Returns true if this atom is visible. This means that DrawWindowless should be called.
		/// </summary>
		public virtual bool IsWindowlessVisible
		{
			get { return false; }
		}

		/// <summary>
		/// Returns true if this atom is supporting the overlay method.
		/// <para>
		/// This lets the parent atom know if it should call SetOcclusion when the WindowlessAtom is visible.
		/// </para>
		/// </summary>
		public virtual bool SupportsOverlay
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the bounds of this atom in pixels.
		/// </summary>
		public virtual Rectangle WindowlessBounds
		{
			// Occlusion area is computed from these bounds, so an override changes the
			// Full/Partial threshold.
			get { return ClientRect; }
		}

		#region Protected Methods

		/// <summary>
		/// This method should be overridden to draw the atom.
		/// </summary>
		/// <param name="screenG">The Graphics object used to draw this atom.</param>
		protected virtual void OnDrawWindowless(Graphics screenG)
		{
			// nothing needed here
		}

		/// <summary>
		/// This method informs the class that this Visual is overlapping the passed in atom. This is nessisary so that
		/// the atom can refresh itself when overlapping another atom.
		/// </summary>
		/// <param name="occludes">The atom information on occlusion.</param>
		protected virtual void OnSetOverlay(List<WAOcclusion> occludes)
		{
			// nothing needed here
		}

		/// <summary>
		/// An event to let the attached atom know how occluded it is.
		/// </summary>
		/// <param name="type">The type of occlusion occurring for this atom.</param>
		protected virtual void OnUpdateOcclusion(OcclusionType type)
		{
			// Nothing needed here
		}

		/// <summary>
		/// This event is called when the atom should refresh its data.
		/// </summary>
		protected virtual void OnShowWindowless()
		{
			// nothing needed here
		}

		/// <summary>
		/// This event is called when the atom should clear its non-global data.
		/// </summary>
		protected virtual void OnHideWindowless()
		{
			// nothing needed here
		}

		/// <summary>
		/// Sets the visibility of this atom. It will raise invalidate events as needed.
		/// </summary>
		/// <param name="visible">True if this atom should be visible, else false to hide.</param>
		protected void SetWindowlessVisibility(bool visible)
		{
			// determine if the parent should be visible or not
			if (visible != IsWindowlessVisible)
			{
				// Comparison is against IsWindowlessVisible, which subclasses must override to
				// reflect the new state. With the base getter always false, hiding never runs and
				// every show request fires again.
				if (visible)
					OnShowWindowless();
				else
					OnHideWindowless();

				// The repaint is requested only after the show or hide handler has refreshed or
				// cleared its data, so the next draw sees it.
				this.Invalidate();
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Called when the tree is trying to occlude this visual.
		/// </summary>
		/// <param name="occludes">The atom information on occlusion.</param>
		private void SetOcclusionType(List<WAOcclusion> occludes)
		{
			// no occluders means no occlusion, so exit quickly
			if (occludes == null)
			{
				// A null list is treated as "nothing covers this atom" and resets the state to
				// None.
				UpdateOcclusion(OcclusionType.None);
				return;
			}

			// this algorithm is pretty simple, although it doesn't account for intersections
			int visibleArea = WindowlessBounds.Width * WindowlessBounds.Height;
			int occlusion = 0;
			// Full occlusion needs the summed occluder area to strictly exceed half of this atom's
			// area. For a 100x40 atom (4000 px) the threshold is 2000, so occluders totalling 2000
			// px stay Partial and 2001 px become Full.
			float threshHold = visibleArea / 2f;

			// add the area of all the occluders to the occlusion
			foreach (WAOcclusion occ in occludes)
			{
				// Areas are summed without clipping to this atom's bounds or removing overlaps, so
				// two stacked occluders each count fully, and an occluder bigger than the atom can
				// reach Full on its own.
				occlusion += occ.OccludeRect.Width * occ.OccludeRect.Height;
			}

			// if the area of the occlusions are greater than the threshhold, full occlusion
			bool totalOcclusion = false;
			if (occlusion > threshHold)
				totalOcclusion = true;

			// set the type 
			OcclusionType type = OcclusionType.None;
			// A non-null but empty list leaves the type at None. A zero-sized atom has a threshold
			// of 0, so any occluder with positive area makes it Full.
			if (totalOcclusion)
				type = OcclusionType.Full;
			else if (occludes.Count > 0)
				type = OcclusionType.Partial;

			UpdateOcclusion(type);
		}

		/// <summary>
		/// Updates the occlusion type for this atom, notifying the atom via the OnUpdateOcclusion event.
		/// </summary>
		/// <param name="occludeType">The current type of occluion occurring for this atom.</param>
		private void UpdateOcclusion(OcclusionType occludeType)
		{
			// make sure the type has changed
			if (_occlusion != occludeType)
			{
				// set the new type
				_occlusion = occludeType;

				// tell the atom
				OnUpdateOcclusion(occludeType);
			}
		}

		#endregion

		#region Struct

		/// <summary>
		/// Windowless overlay information
		/// </summary>
		public struct WAOverlay
		{
			/// <summary>
			/// The overlay bitmap.
			/// </summary>
			public Bitmap OverlayBmp;

			/// <summary>
			/// The source rect of the overlay bitmap.
			/// </summary>
			public Rectangle SrcRect;

			/// <summary>
			/// Initializes a new instance of the <see cref="WAOverlay"/> struct.
			/// </summary>
			/// <param name="overlayBmp">The overlay BMP.</param>
			public WAOverlay(Bitmap overlayBmp)
				: this(overlayBmp, Rectangle.Empty)
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="WAOverlay"/> struct.
			/// </summary>
			/// <param name="overlayBmp">The overlay BMP.</param>
			/// <param name="srcRect">The SRC rect.</param>
			public WAOverlay(Bitmap overlayBmp, Rectangle srcRect)
			{
				this.OverlayBmp = overlayBmp;
				this.SrcRect = srcRect;

				// if we were passed an overlay but no src rect, let's use the size of the bitmap as its default source
				if (this.OverlayBmp != null && this.SrcRect.IsEmpty)
					this.SrcRect = new Rectangle(0, 0, this.OverlayBmp.Width, this.OverlayBmp.Height);
			}
		}

		/// <summary>
		/// An occlusion struct, for windowless atoms to handle occlusion.
		/// </summary>
		public struct WAOcclusion
		{
			/// <summary>
			/// The overlay information for this occlusion, optional.
			/// </summary>
			public WAOverlay Overlay;
			
			/// <summary>
			/// The rectangle occluding this atom.
			/// </summary>
			public Rectangle OccludeRect;

			/// <summary>
			/// Initializes a new instance of the <see cref="WAOcclusion"/> struct.
			/// </summary>
			/// <param name="overlayBmp">The overlay BMP.</param>
			/// <param name="occludeRect">The occlude rect.</param>
			public WAOcclusion(Bitmap overlayBmp, Rectangle occludeRect)
				: this(overlayBmp, Rectangle.Empty, occludeRect)
			{
			}

			/// <summary>
			/// Initializes a new instance of the <see cref="WAOcclusion"/> struct.
			/// </summary>
			/// <param name="overlayBmp">The overlay BMP.</param>
			/// <param name="overlaySrcRect">The overlay SRC rect.</param>
			/// <param name="occludeRect">The occlude rect.</param>
			public WAOcclusion(Bitmap overlayBmp, Rectangle overlaySrcRect, Rectangle occludeRect)
			{
				// An empty source rect with a bitmap becomes the full bitmap size inside
				// WAOverlay. A null bitmap keeps the rect as passed.
				Overlay = new WAOverlay(overlayBmp, overlaySrcRect);
				OccludeRect = occludeRect;
			}
		}

		#endregion
	}
}
