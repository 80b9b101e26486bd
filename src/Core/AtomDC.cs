using System.Drawing;
using System.Drawing.Design;

namespace PelteMex.Core
{
	/// <summary>
	/// Keeps a cumulative transform and clip so nested elements are clipped by their parents.
	/// </summary>
	public class AtomDC : DoubleBuffer
	{
		 // How shape gets clipped by parent.
		private Region _clipRegion;
		// Shape's final clipping region.
		private Region _parentClip;
		private System.Drawing.Drawing2D.Matrix _mtx;

		public System.Drawing.Drawing2D.Matrix Transform
		{
			get { return _mtx; }
		}

		public AtomDC()
			: this(new Size(320, 240))  // TV Size? 2:3 Aspect Ratio.
		{
		}

		public AtomDC(Size sz)
			: base(sz)
		{
			_clipRegion = new Region();
			_parentClip = new Region();
			_mtx = new System.Drawing.Drawing2D.Matrix();
		}

		public bool SetClientSpace(System.Drawing.Drawing2D.Matrix transform, Region clipRegion)
		{
			// Need to make a copy of the Clip Path so the caller does not get confused.
			Region clipRegionCopy = clipRegion.Clone();
			return DoSetClientSpace(transform, clipRegionCopy);
		}

		public bool SetClientSpace(System.Drawing.Drawing2D.Matrix transform, Size sz)
		{
			return SetClientSpace(transform, new Rectangle(0, 0, sz.Width, sz.Height));
		}

		public bool SetClientSpace(System.Drawing.Drawing2D.Matrix transform, Rectangle clipRect)
		{
			// Inflate a bit so mouse-up is not clipped.
			clipRect.Inflate(1, 1);

			return DoSetClientSpace(transform, new Region(clipRect));
		}

		public void ResetClipping()
		{
			// An infinite region means no clipping. The Graphics is not updated here.
			_clipRegion.MakeInfinite();
			_parentClip.MakeInfinite();
			_mtx.Reset();
		}

		public AtomDcState GetState()
		{
			return new AtomDcState(_parentClip, _clipRegion, _mtx);
		}

		public void SetState(AtomDcState pState)
		{
			if (pState == null)
			{
				return;
			}

			// Uses copies of the state's Region and Matrix objects. It then
			// reapplies the transform before the clip.
			_clipRegion = pState.ClipRegion.Clone();
			_parentClip = pState.ParentClip.Clone();
			_mtx = pState.Matrix.Clone();

			SetTransform(_mtx);
			SetClipping(_parentClip);
		}

		// Element is expected to know position relative to parent.
		private bool DoSetClientSpace(System.Drawing.Drawing2D.Matrix transform, Region newClipRegion)
		{
			if (transform != null)
			{
				_mtx.Multiply(transform, System.Drawing.Drawing2D.MatrixOrder.Prepend);
			}

			// Transform shape clip to client coordinates
			newClipRegion.Transform(_mtx);

			// Transform parent clip to client coordinates
			newClipRegion.Intersect(_clipRegion);

			// Check for no visible portion
			if (_graphics != null && newClipRegion.IsEmpty(_graphics))
			{
				return false;
			}

			System.Drawing.Drawing2D.Matrix invMtx = _mtx.Clone();
			invMtx.Invert();
			newClipRegion.Transform(invMtx); // transform back to element's space
			SetTransform(_mtx);
			SetClipping(newClipRegion);
			// _parentClip stays in element space, matching what is set on the Graphics.
			// _clipRegion is kept in client space for the next nested call.
			_parentClip = newClipRegion.Clone(); // Remember new element space clip region.

			// Reset client-space clip region to include any transformation this element does
			_clipRegion = newClipRegion.Clone();
			_clipRegion.Transform(_mtx);

			return true;
		}

		private void SetTransform(System.Drawing.Drawing2D.Matrix transform)
		{
			if (_graphics == null)
			{
				return;
			}

			_graphics.Transform = transform;
		}

		private void SetClipping(Region clipRegion)
		{
			if (_graphics == null)
			{
				return;
			}

			_graphics.Clip = clipRegion;
		}
	}
} // namespace PelteMex.Core
