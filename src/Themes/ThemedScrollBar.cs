/*
 * Paints a scroll bar and track-bar pieces as fourteen part objects. Each part draws itself with
 * the Windows visual-style renderer when the application renders with visual styles, and with
 * classic ControlPaint drawing otherwise. The constructor builds the parts once, in enum order,
 * through an overridable factory, so a derived theme can replace any of them; the named properties
 * then read them back by enum index. The whole-bar Draw lays out arrows, thumb and track inside a
 * 20-pixel strip. It hands each rectangle to the matching part, passing the caller's state to all
 * of them.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using PelteMex.Core;

namespace PelteMex.Themes
{
	public abstract class ThemedScrollBar : ThemeSubClass
	{
		/// <summary>
		/// Each value's number is also its index in the part list, so this order must match the
		/// AddPart sequence in the constructor; inserting a value in the middle shifts every later
		/// part.
		/// </summary>
		public enum Part
		{
			LeftArrow = 0,
			RightArrow,
			UpArrow,
			DownArrow,
			HorizontalThumb,
			VerticalThumb,
			LeftTrack,
			RightTrack,
			TopTrack,
			BottomTrack,
			/// <summary>
			/// The four track-bar values are built and stored like the others, but no property in
			/// this class reads them back.
			/// </summary>
			TrackBarTrack,
			TrackBarVerticalTrack,
			TrackBarThumb,
			TrackBarVerticalThumb
		}

		/// <summary>
		/// Each property returns the part stored at its enum index; the list holds whatever the
		/// factory produced, so a derived override of CreatePart changes what these return.
		/// </summary>
		public ThemePart LeftArrow
		{
			get { return _partList[(int)Part.LeftArrow]; }
		}

		public ThemePart RightArrow
		{
			get { return _partList[(int)Part.RightArrow]; }
		}

		public ThemePart UpArrow
		{
			get { return _partList[(int)Part.UpArrow]; }
		}

		public ThemePart DownArrow
		{
			get { return _partList[(int)Part.DownArrow]; }
		}

		public ThemePart HorizontalThumb
		{
			get { return _partList[(int)Part.HorizontalThumb]; }
		}

		public ThemePart VerticalThumb
		{
			get { return _partList[(int)Part.VerticalThumb]; }
		}

		public ThemePart LeftTrack
		{
			get { return _partList[(int)Part.LeftTrack]; }
		}

		public ThemePart RightTrack
		{
			get { return _partList[(int)Part.RightTrack]; }
		}

		public ThemePart TopTrack
		{
			get { return _partList[(int)Part.TopTrack]; }
		}

		public ThemePart BottomTrack
		{
			get { return _partList[(int)Part.BottomTrack]; }
		}

		/// <summary>
		/// Adds one part per enum value, in declaration order, so list position N holds the part
		/// for Part value N. CreatePart is virtual and is called from here, so an override runs
		/// before the derived class's own constructor body and cannot rely on that class's fields
		/// being set yet.
		/// </summary>
		protected ThemedScrollBar(ThemeClass themeClass, string name, ThemeSubClassId id)
			: base(themeClass, name, id)
		{
			AddPart(Part.LeftArrow);
			AddPart(Part.RightArrow);
			AddPart(Part.UpArrow);
			AddPart(Part.DownArrow);
			AddPart(Part.HorizontalThumb);
			AddPart(Part.VerticalThumb);
			AddPart(Part.LeftTrack);
			AddPart(Part.RightTrack);
			AddPart(Part.TopTrack);
			AddPart(Part.BottomTrack);
			AddPart(Part.TrackBarTrack);
			AddPart(Part.TrackBarVerticalTrack);
			AddPart(Part.TrackBarThumb);
			AddPart(Part.TrackBarVerticalThumb);
		}
		
		/// <summary>
		/// Picks orientation from the rectangle's shape: wider than tall is horizontal, while a
		/// square or taller rectangle goes vertical. Every part receives null properties and the
		/// same state, so a pressed or hovered bar draws all its pieces in that state together.
		/// </summary>
		public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
		{
			if (rect.Width > rect.Height)
			{
				// Forces a 20-pixel tall bar centred on the old height; e.g. height 40 moves Y
				// down by 10. The original Y is kept and offset.
				rect.Y += (rect.Height - 20) / 2;
				rect.Height = 20;

				// Arrows are square, as wide as the 20-pixel bar, and the thumb takes half of what
				// remains after both arrows; e.g. width 100 gives a thumb of (100 - 40) / 2 = 30,
				// starting at X + 20.
				int arrowWidth = rect.Height;
				int thumbWidth = (rect.Width - arrowWidth * 2) / 2;

				LeftArrow.Draw(dc, new Rectangle(rect.X, rect.Y, arrowWidth, arrowWidth), null, state);
				HorizontalThumb.Draw(dc, new Rectangle(rect.X + arrowWidth, rect.Y, thumbWidth, rect.Height), null, state);
				// The right track fills the gap between the thumb's end and the right arrow: for
				// width 100 that is 100 - (40 + 30) = 30, from X + 50 to X + 70. No left track is
				// drawn, so the thumb always sits against the left arrow.
				RightTrack.Draw(dc, new Rectangle(rect.X + arrowWidth + thumbWidth, rect.Y,
					rect.Width - (arrowWidth * 2 + thumbWidth), rect.Height), null, state);
				// Anchored to rect.Right; because the track width is found by subtraction, the
				// pieces tile the full width exactly, and any odd pixel lost in halving goes to
				// the track.
				RightArrow.Draw(dc, new Rectangle(rect.Right - arrowWidth, rect.Y, arrowWidth, arrowWidth), null, state);
			}
			else
			{
				// Same layout turned vertical: a 20-pixel wide bar centred on the old width, with
				// X offset from the original X.
				rect.X += (rect.Width - 20) / 2;
				rect.Width = 20;

				// Same split turned vertical; e.g. height 100 gives a 30-pixel thumb below the up
				// arrow and a 30-pixel bottom track above the down arrow.
				int arrowHeight = rect.Width;
				int thumbHeight = (rect.Height - arrowHeight * 2) / 2;

				// Heights below 42 make the halved remainder zero or negative (height 30 gives (30
				// - 40) / 2 = -5), so the thumb is held at one pixel.
				if (thumbHeight <= 0)
				{
					thumbHeight = 1;
				}

				UpArrow.Draw(dc, new Rectangle(rect.X, rect.Y, arrowHeight, arrowHeight), null, state);
				VerticalThumb.Draw(dc, new Rectangle(rect.X, rect.Y + arrowHeight, rect.Width, thumbHeight), null, state);
				BottomTrack.Draw(dc, new Rectangle(rect.X, rect.Y + arrowHeight + thumbHeight,
					rect.Width, rect.Height - (arrowHeight * 2 + thumbHeight)), null, state);
				DownArrow.Draw(dc, new Rectangle(rect.X, rect.Bottom - arrowHeight, arrowHeight, arrowHeight), null, state);
			}
		}

		private void AddPart(Part part)
		{
			// The ?? chain covers three cases: a part returned by an override is used as is, an
			// override returning null falls back to the built-in part, and a value with no
			// built-in part gets a ThemeDefaultPart, so no list slot is null and indices stay
			// aligned with the enum.
			ThemePart partObj = CreatePart(part) ?? DoCreatePart(part);
			_partList.Add(partObj ?? new ThemeDefaultPart(this));
		}

		/// <summary>
		/// Extension point for derived themes; returning null is allowed and means the built-in
		/// part for that value is used.
		/// </summary>
		protected virtual ThemePart CreatePart(Part part)
		{
			return DoCreatePart(part);
		}

		/// <summary>
		/// Maps each enum value to its nested part class, passing this sub-class as owner; it
		/// returns null only for a value outside the fourteen listed, such as an integer cast to
		/// Part.
		/// </summary>
		private ThemePart DoCreatePart(Part part)
		{
			switch (part)
			{
				case Part.LeftArrow:
					return new LeftArrowPart(this);
				case Part.RightArrow:
					return new RightArrowPart(this);
				case Part.UpArrow:
					return new UpArrowPart(this);
				case Part.DownArrow:
					return new DownArrowPart(this);
				case Part.HorizontalThumb:
					return new HorizontalThumbPart(this);
				case Part.VerticalThumb:
					return new VerticalThumbPart(this);
				case Part.LeftTrack:
					return new LeftTrackPart(this);
				case Part.RightTrack:
					return new RightTrackPart(this);
				case Part.TopTrack:
					return new TopTrackPart(this);
				case Part.BottomTrack:
					return new BottomTrackPart(this);
				case Part.TrackBarTrack:
					return new TrackBarTrackPart(this);
				case Part.TrackBarVerticalTrack:
					return new TrackBarVerticalTrackPart(this);
				case Part.TrackBarThumb:
					return new TrackBarThumbPart(this);
				case Part.TrackBarVerticalThumb:
					return new TrackBarVerticalThumbPart(this);
			}

			return null;
		}

		/// <summary>
		/// Classic-mode state mapping: Disabled becomes Inactive, Pressed becomes Pushed, and every
		/// other state, Hover included, draws as Normal.
		/// </summary>
		private static ButtonState ConvertState(ControlState state)
		{
			if (state == ControlState.Disabled)
			{
				return ButtonState.Inactive;
			}

			if (state == ControlState.Pressed)
			{
				return ButtonState.Pushed;
			}

			return ButtonState.Normal;
		}

		/// <summary>
		/// Classic track fill: a pressed track is solid dark control colour, and any other state is
		/// a 50 percent hatch of the lightest control colour over the scroll-bar colour, so
		/// disabled and hover look the same as normal.
		/// </summary>
		private static void NonThemeTrackRect(AtomDC dc, Rectangle rect, ControlState state)
		{
			if (state == ControlState.Pressed)
			{
				dc.Graphics.FillRectangle(new SolidBrush(SystemColors.ControlDark), rect);
				return;
			}

			dc.Graphics.FillRectangle(new HatchBrush(HatchStyle.Percent50, SystemColors.ControlLightLight, SystemColors.ScrollBar), rect);
		}

		#region TrackBarTrack

		/// <summary>
		/// Groove of a horizontal slider; it draws the same Normal visual-style element whatever
		/// the state, and a sunken 3D border in classic mode.
		/// </summary>
		protected class TrackBarTrackPart : ThemePart
		{
			public TrackBarTrackPart(ThemeSubClass subClass)
				: base(subClass, "TrackBarTrack")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.TrackBar.Track.Normal);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawBorder3D(dc.Graphics, rect, Border3DStyle.Sunken);
				}
			}

			/// <summary>
			/// Fixed 4-pixel groove height; only the height is overridden here.
			/// </summary>
			public override int GetPartHeight()
			{
				return 4;
			}
		}

		#endregion

		#region TrackBarVerticalTrack

		/// <summary>
		/// Vertical counterpart of the groove, fixing the width at 4 pixels instead of the height.
		/// </summary>
		protected class TrackBarVerticalTrackPart : ThemePart
		{
			public TrackBarVerticalTrackPart(ThemeSubClass subClass)
				: base(subClass, "TrackBarVerticalTrack")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleRenderer renderer = new VisualStyleRenderer(VisualStyleElement.TrackBar.TrackVertical.Normal);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawBorder3D(dc.Graphics, rect, Border3DStyle.Sunken);
				}
			}

			public override int GetPartWidth()
			{
				return 4;
			}
		}

		#endregion

		#region TrackBarThumb

		protected class TrackBarThumbPart : ThemePart
		{
			public TrackBarThumbPart(ThemeSubClass subClass)
				: base(subClass, "TrackBarThumb")
			{
			}

			/// <summary>
			/// State checks run in priority order Disabled, Pressed, Hover, so exactly one element
			/// is chosen per call. In classic mode only Pressed changes the look; disabled and
			/// hover thumbs draw as a normal button.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.TrackBar.Thumb.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.TrackBar.Thumb.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.TrackBar.Thumb.Hot;
					}
					else
					{
						element = VisualStyleElement.TrackBar.Thumb.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawButton(dc.Graphics, rect, state == ControlState.Pressed ? ButtonState.Pushed : ButtonState.Normal);
				}
			}

			/// <summary>
			/// Fixed 10-pixel thumb width for a horizontal slider.
			/// </summary>
			public override int GetPartWidth()
			{
				return 10;
			}
		}

		#endregion

		#region TrackBarVerticalThumb

		/// <summary>
		/// Same as the horizontal track-bar thumb but with the vertical elements, and it fixes
		/// height rather than width at 10 pixels.
		/// </summary>
		protected class TrackBarVerticalThumbPart : ThemePart
		{
			public TrackBarVerticalThumbPart(ThemeSubClass subClass)
				: base(subClass, "TrackBarVerticalThumb")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.TrackBar.ThumbVertical.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.TrackBar.ThumbVertical.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.TrackBar.ThumbVertical.Hot;
					}
					else
					{
						element = VisualStyleElement.TrackBar.ThumbVertical.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawButton(dc.Graphics, rect, state == ControlState.Pressed ? ButtonState.Pushed : ButtonState.Normal);
				}
			}

			public override int GetPartHeight()
			{
				return 10;
			}
		}

		#endregion

		#region LeftArrow

		/// <summary>
		/// Arrow parts share one pattern: choose the visual-style arrow element for Disabled,
		/// Pressed, Hover or Normal, checked in that order, or fall back to a classic scroll button
		/// whose ButtonState comes from ConvertState.
		/// </summary>
		protected class LeftArrowPart : ThemePart
		{
			public LeftArrowPart(ThemeSubClass subClass)
				: base(subClass, "LeftArrow")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The visual-style setting is read on every draw, not kept in the part.
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.LeftDisabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.LeftPressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.LeftHot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.LeftNormal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawScrollButton(dc.Graphics, rect, ScrollButton.Left, ConvertState(state));
				}
			}
		}

		#endregion

		#region RightArrow

		/// <summary>
		/// Right-pointing arrow, with the same state order and classic fallback as the left arrow.
		/// </summary>
		protected class RightArrowPart : ThemePart
		{
			public RightArrowPart(ThemeSubClass subClass)
				: base(subClass, "RightArrow")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.RightDisabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.RightPressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.RightHot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.RightNormal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawScrollButton(dc.Graphics, rect, ScrollButton.Right, ConvertState(state));
				}
			}
		}

		#endregion

		#region UpArrow

		/// <summary>
		/// Upward arrow, drawn by the vertical layout at the top of the bar.
		/// </summary>
		protected class UpArrowPart : ThemePart
		{
			public UpArrowPart(ThemeSubClass subClass)
				: base(subClass, "UpArrow")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.UpDisabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.UpPressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.UpHot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.UpNormal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawScrollButton(dc.Graphics, rect, ScrollButton.Up, ConvertState(state));
				}
			}
		}

		#endregion

		#region DownArrow

		/// <summary>
		/// Downward arrow, placed by the vertical layout from rect.Bottom.
		/// </summary>
		protected class DownArrowPart : ThemePart
		{
			public DownArrowPart(ThemeSubClass subClass)
				: base(subClass, "DownArrow")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.DownDisabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.DownPressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.DownHot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.ArrowButton.DownNormal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					ControlPaint.DrawScrollButton(dc.Graphics, rect, ScrollButton.Down, ConvertState(state));
				}
			}
		}

		#endregion

		#region HorizontalThumb

		/// <summary>
		/// Draws the thumb body first, then, when the thumb is wider than 20 pixels, paints the
		/// gripper element over the same rectangle; thumbs 20 pixels wide or narrower get no grip
		/// marks.
		/// </summary>
		protected class HorizontalThumbPart : ThemePart
		{
			public HorizontalThumbPart(ThemeSubClass subClass)
				: base(subClass, "HorizontalThumb")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonHorizontal.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonHorizontal.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonHorizontal.Hot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonHorizontal.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);

					// The gripper always uses its Normal element whatever the thumb state; e.g. a
					// 30-pixel thumb from the whole-bar layout gets one, a 20-pixel thumb does
					// not.
					if (rect.Width > 20)
					{
						element = VisualStyleElement.ScrollBar.GripperHorizontal.Normal;
						renderer = new VisualStyleRenderer(element);
						renderer.DrawBackground(dc.Graphics, rect);
					}
				}
				else
				{
					// Classic mode draws a plain raised or pushed button with no grip marks.
					ControlPaint.DrawButton(dc.Graphics, rect, ConvertState(state));
				}
			}
		}

		#endregion

		#region VerticalThumb

		/// <summary>
		/// Vertical thumb, matching the horizontal one but testing height against 20 for the
		/// gripper.
		/// </summary>
		protected class VerticalThumbPart : ThemePart
		{
			public VerticalThumbPart(ThemeSubClass subClass)
				: base(subClass, "VerticalThumb")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonVertical.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonVertical.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonVertical.Hot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.ThumbButtonVertical.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);

					if (rect.Height > 20)
					{
						element = VisualStyleElement.ScrollBar.GripperVertical.Normal;
						renderer = new VisualStyleRenderer(element);
						renderer.DrawBackground(dc.Graphics, rect);
					}
				}
				else
				{
					ControlPaint.DrawButton(dc.Graphics, rect, ConvertState(state));
				}
			}
		}

		#endregion

		#region LeftTrack

		/// <summary>
		/// Horizontal track segment left of the thumb; the whole-bar Draw never uses it, though it
		/// is stored and reachable through LeftTrack.
		/// </summary>
		protected class LeftTrackPart : ThemePart
		{
			public LeftTrackPart(ThemeSubClass subClass)
				: base(subClass, "LeftTrack")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.LeftTrackHorizontal.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.LeftTrackHorizontal.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.LeftTrackHorizontal.Hot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.LeftTrackHorizontal.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					NonThemeTrackRect(dc, rect, state);
				}
			}
		}

		#endregion

		#region RightTrack

		/// <summary>
		/// Track segment right of the thumb. In classic mode all four track parts share
		/// NonThemeTrackRect, so they differ only under visual styles.
		/// </summary>
		protected class RightTrackPart : ThemePart
		{
			public RightTrackPart(ThemeSubClass subClass)
				: base(subClass, "RightTrack")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.RightTrackHorizontal.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.RightTrackHorizontal.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.RightTrackHorizontal.Hot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.RightTrackHorizontal.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					NonThemeTrackRect(dc, rect, state);
				}
			}
		}

		#endregion

		#region TopTrack

		/// <summary>
		/// Upper vertical track segment, mapped to the UpperTrackVertical element; like the left
		/// track, the whole-bar Draw does not draw it.
		/// </summary>
		protected class TopTrackPart : ThemePart
		{
			public TopTrackPart(ThemeSubClass subClass)
				: base(subClass, "TopTrack")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.UpperTrackVertical.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.UpperTrackVertical.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.UpperTrackVertical.Hot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.UpperTrackVertical.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					NonThemeTrackRect(dc, rect, state);
				}
			}
		}

		#endregion

		#region BottomTrack

		/// <summary>
		/// Lower vertical track segment, the one the vertical whole-bar layout draws between thumb
		/// and down arrow.
		/// </summary>
		protected class BottomTrackPart : ThemePart
		{
			public BottomTrackPart(ThemeSubClass subClass)
				: base(subClass, "BottomTrack")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				if (Application.RenderWithVisualStyles)
				{
					VisualStyleElement element;

					if (state == ControlState.Disabled)
					{
						element = VisualStyleElement.ScrollBar.LowerTrackVertical.Disabled;
					}
					else if (state == ControlState.Pressed)
					{
						element = VisualStyleElement.ScrollBar.LowerTrackVertical.Pressed;
					}
					else if (state == ControlState.Hover)
					{
						element = VisualStyleElement.ScrollBar.LowerTrackVertical.Hot;
					}
					else
					{
						element = VisualStyleElement.ScrollBar.LowerTrackVertical.Normal;
					}

					VisualStyleRenderer renderer = new VisualStyleRenderer(element);
					renderer.DrawBackground(dc.Graphics, rect);
				}
				else
				{
					NonThemeTrackRect(dc, rect, state);
				}
			}
		}

		#endregion
	}
}
