/*
 * Draws check boxes and radio buttons for the Vivid theme. The class registers one default
 * subclass, whose background is transparent and whose own Draw paints nothing, and it builds frame
 * and mark parts when they are requested. Each frame and mark part loads its properties from the
 * VividTheme when it is constructed. To draw, a part asks the shared DfltStatePart helper for a
 * brush and pen fitted to the control state, and it stops when no brush is returned. Check frames
 * are drawn as rounded shapes, radio frames and radio marks as capsules, and check marks as the
 * theme's checkmark shape.
 */
using System.Drawing;
using System.Windows.Forms;
using PelteMex.Themes;
using PelteMex.Core;
using System.Drawing.Drawing2D;

namespace PelteMex.AtlasTheme
{
	public class VividStateControlClass : ThemeStateControlClass
	{
		public VividStateControlClass(Theme theme)
			: base(theme, null)
		{
			_supportsStyleSet = true;
			// The default subclass is identified by the System group, the Normal state and index
			// 0.
			AddSubClass(new DfltStateControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)ControlState.Normal, 0)));
		}

		/// <summary>
		/// The four check and radio parts get Vivid implementations, and any other part falls back
		/// to the base class.
		/// </summary>
		protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
		{
			switch (part)
			{
				case ThemeStateControlClass.Part.CheckFrame:
					return new DfltCheckFramePart(this);
				case ThemeStateControlClass.Part.CheckCheck:
					return new DfltCheckCheckPart(this);
				case ThemeStateControlClass.Part.RadioFrame:
					return new DfltRadioFramePart(this);
				case ThemeStateControlClass.Part.RadioRadio:
					return new DfltRadioCheckPart(this);
			}
			return base.CreatePart(part);
		}

		class DfltStateControl : ThemedStateControl
		{
			public DfltStateControl(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Default Check Box", id)
			{
			}


			protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
			{
				switch (part)
				{
					case ThemeStateControlClass.Part.Background:
						return new BackgroundPart(this);               
				}
				// This subclass only provides a Background part, and every other part request
				// returns null.
				return null;
			}

			class BackgroundPart : ThemePart
			{
				public BackgroundPart(ThemeSubClass subClass)
					: base(subClass, "BackgroundPart")
				{
					// Both the fill and the border are transparent, so the background part paints
					// nothing visible.
					_prop.BgColor = Color.Transparent;
					_prop.BorderColor = Color.Transparent;
				}
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
			}
		}
		class DfltStatePart : ThemePart
		{
			public DfltStatePart(ThemeClass themeClass, string name)
				: base(themeClass, name)
			{
			}

			/// <summary>
			/// For marks (isFrame false), any state other than Enabled, Highlighted, Pressed or
			/// Checked returns null for both outputs, and callers read a null brush as "draw
			/// nothing". Otherwise both colors are adjusted for the state. A gradient of None gives
			/// a solid brush; any other gradient builds a brush over rect from the state color to
			/// BgGradientColor.
			/// </summary>
			public void GetCheckBrushAndPen(ControlState state, bool isFrame, Rectangle rect, out Brush bgBrush, out Pen borderPen)
			{
				// marks are never filled when not in enabled states
				if (!isFrame &&
					state != ControlState.Enabled &&
					state != ControlState.Highlighted &&
					state != ControlState.Pressed &&
					state != ControlState.Checked)
				{
					bgBrush = null;
					borderPen = null;
					return;
				}

				// get initial colors for object
				Color bgColor = _prop.BgColor;
				Color borderColor = _prop.BorderColor;
				ThemeGradient bgGrad = (ThemeGradient)_prop.BgGradient;

				// fit colors to state
				bgColor = ThemeHelper.StateColor(bgColor, state);
				borderColor = ThemeHelper.StateColor(borderColor, state);

				// selecte brush for shape
				if (bgGrad == ThemeGradient.None)
				{
					bgBrush = new SolidBrush(bgColor);
				}
				else
				{
					bgBrush = ThemeHelper.CreateBrush(rect, bgGrad, bgColor, _prop.BgGradientColor);
				}

				// BorderWidth is truncated to an int, so a width of 1.5 gives a 1-pixel pen.
				borderPen = new Pen(borderColor, (int)_prop.BorderWidth);
			}
		}

		class DfltCheckFramePart : DfltStatePart
		{
			public DfltCheckFramePart(ThemeClass themeClass)
				: base(themeClass, "CheckFramePart")
			{
				// The cast requires the owning theme to be a VividTheme; any other theme throws
				// InvalidCastException.
				_prop = ((VividTheme)_theme).CheckFrameProps;
			}
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				Brush bgBrush;
				Pen borderPen;
				int radius = ((VividTheme)_theme).CheckFrameRadius;

				GetCheckBrushAndPen(state, true, rect, out bgBrush, out borderPen);

				if (bgBrush == null)
				{
					return;
				}

				ThemeHelper.DrawShape(dc.Graphics, rect, radius, bgBrush, borderPen);
			}

			public override int GetPartThickness()
			{
				// The reported thickness is the frame border width plus 3, so a width of 2 gives
				// 5.
				return (int)((VividTheme)_theme).CheckFrameProps.BorderWidth + 3;
			}
		}
		class DfltCheckCheckPart : DfltStatePart
		{
			public DfltCheckCheckPart(ThemeClass themeClass)
				: base(themeClass, "CheckCheckPart")
			{
				_prop = ((VividTheme)_theme).CheckCheckProps;
			}
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The checkmark shape comes from the theme's shape table and is filled with the
				// state brush and outlined with the state pen.
				ThemeShape shape = _theme.Shapes[ShapeType.Checkmark];
				Brush bgBrush;
				Pen borderPen;

				GetCheckBrushAndPen(state, false, rect, out bgBrush, out borderPen);

				if (bgBrush == null)
				{
					return;
				}

				shape.Draw(dc, rect, bgBrush, borderPen);
			}
		}
		class DfltRadioFramePart : DfltStatePart
		{
			public DfltRadioFramePart(ThemeClass themeClass)
				: base(themeClass, "RadioFramePart")
			{
				_prop = ((VividTheme)_theme).RadioFrameProps;
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				Brush bgBrush;
				Pen borderPen;
				// The radio frame takes its capsule radius from CheckFrameRadius.
				int radius = ((VividTheme)_theme).CheckFrameRadius;

				GetCheckBrushAndPen(state, true, rect, out bgBrush, out borderPen);

				if (bgBrush == null)
				{
					return;
				}

				GraphicsPath path = ThemeHelper.Capsule(rect, radius);
				// If Capsule returns no path for this rectangle and radius, nothing is drawn.
				if (path == null)
				{
					return;
				}

				ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
			}

			public override int GetPartThickness()
			{
				// The reported thickness is the radio border width plus 5, so a width of 1 gives
				// 6.
				return (int)((VividTheme)_theme).RadioFrameProps.BorderWidth + 5;
			}
		}
		class DfltRadioCheckPart : DfltStatePart
		{
			const int BorderWidth = 1;

			public DfltRadioCheckPart(ThemeClass themeClass)
				: base(themeClass, "RadioCheckPart")
			{
				_prop = ((VividTheme)_theme).RadioCheckProps;
			}
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				Brush bgBrush;
				Pen borderPen;

				GetCheckBrushAndPen(state, false, rect, out bgBrush, out borderPen);

				if (bgBrush == null)
				{
					return;
				}

				// The constant BorderWidth, which is 1, is passed to Capsule as the radius.
				GraphicsPath path = ThemeHelper.Capsule(rect, BorderWidth);
				if (path == null)
				{
					return;
				}

				ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
			}
		}
	}
}
