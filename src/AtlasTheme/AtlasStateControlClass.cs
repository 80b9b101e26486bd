/*
 * Builds the Atlas check box and radio button theme. The class swaps four of its parts (check
 * frame, check mark, radio frame, radio dot) for its own drawing and leaves any other part to the
 * base class. Its one subclass draws only a transparent background.
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasStateControlClass : ThemeStateControlClass
	{
		public AtlasStateControlClass(Theme theme) : base(theme, null)
		{
			_supportsStyleSet = true;
			AddSubClass(new AtlasStateControl(this,
				new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		/// <summary>
		/// Any part not listed here falls through to the base class's part.
		/// </summary>
		protected override ThemePart CreatePart(Part part)
		{
			switch(part)
			{
				case Part.CheckFrame:
					return new AtlasStateCheckFramePart(this);
				case Part.CheckCheck:
					return new AtlasStateCheckPart(this);
				case Part.RadioFrame:
					return new AtlasStateRadioFramePart(this);
				case Part.RadioRadio:
					return new AtlasStateRadioPart(this);
				default:
					return base.CreatePart(part);
			}
		}

		private class AtlasStateControl : ThemedStateControl
		{
			public AtlasStateControl(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "System Check Box", id)
			{
			}

			/// <summary>
			/// Only the background part is created here; every other part gets null.
			/// </summary>
			protected override ThemePart CreatePart(Part part)
			{
				switch(part)
				{
					case Part.Background:
						return new AtlasBackgroundPart(this);
					default:
						return null;
				}
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The state passed in is ignored: the background is always drawn as Normal. Parts
				// is indexed by the enum's integer value.
				Parts[(int)Part.Background].Draw(dc, rect, props, ControlState.Normal);
			}

			private class AtlasBackgroundPart : ThemePart
			{
				public AtlasBackgroundPart(ThemeSubClass subClass) : base(subClass, "SysCheckBackgroundPart")
				{
					// Both colors are transparent, so the background adds no visible fill or
					// border.
					_prop.BgColor = Color.Transparent;
					_prop.BorderColor = Color.Transparent;
				}
			}
		}

		private class AtlasStateCheckFramePart : ThemePart
		{
			public AtlasStateCheckFramePart(ThemeClass themeClass) : base(themeClass, "SysCheckFramePart")
			{
			}

			/// <summary>
			/// Draws nothing, yet still reports a thickness of 5.
			/// </summary>
			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
			}

			public override int GetPartThickness()
			{
				return 5;
			}
		}

		private class AtlasStateCheckPart : ThemePart
		{
			public AtlasStateCheckPart(ThemeClass themeClass) : base(themeClass, "SysCheckCheckPart")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// The three checked states draw the check image stretched to rect, and Disabled
				// draws the disabled image. Any other state draws nothing.
				if(state == ControlState.CheckedDown || state == ControlState.CheckedNormal || state == ControlState.CheckedRollOver)
				{
					dc.Graphics.DrawImage(AtlasCore.AtlasTheme.Resources.Check, rect);
				}
				else if(state == ControlState.Disabled)
				{
					dc.Graphics.DrawImage(AtlasCore.AtlasTheme.Resources.CheckDisabled, rect);
				}
			}
		}

		private class AtlasStateRadioFramePart : ThemePart
		{
			/// <summary>
			/// Drawing uses these fixed values; the props argument is never read.
			/// </summary>
			private int BorderWidth = 2;
			private int FrameThickness = 10;
			private Color FillColor = Color.White;
			private Color BorderColor = Color.Gray;

			public AtlasStateRadioFramePart(ThemeClass themeClass) : base(themeClass, "SysRadioFramePart")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				Rectangle outerRect = rect;
				// A negative inflate shrinks each side by BorderWidth. A 20x20 rect at (0,0)
				// becomes 16x16 at (2,2).
				Rectangle innerRect = Rectangle.Inflate(outerRect, -BorderWidth, -BorderWidth);

				// The smoothing mode is saved and put back afterwards, so later drawing on the
				// shared Graphics is not left antialiased.
				System.Drawing.Drawing2D.SmoothingMode ogSmooth = dc.Graphics.SmoothingMode;
				dc.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				// The gray ring is stroked first, then the white fill goes inside the inset rect.
				dc.Graphics.DrawEllipse(new Pen(BorderColor, BorderWidth), outerRect);
				dc.Graphics.FillEllipse(new SolidBrush(FillColor), innerRect);
				dc.Graphics.SmoothingMode = ogSmooth;
			}

			public override int GetPartThickness()
			{
				// Returns the fixed 10 whatever BorderWidth is.
				return FrameThickness;
			}
		}

		private class AtlasStateRadioPart : ThemePart
		{
			private Color FillColor = Color.DarkBlue;
			private Color DisabledColor = Color.LightGray;

			public AtlasStateRadioPart(ThemeClass themeClass) : base(themeClass, "SysRadioButtonPart")
			{
			}

			public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				System.Drawing.Drawing2D.SmoothingMode ogSmooth = dc.Graphics.SmoothingMode;
				dc.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
				// Checked states fill the dot dark blue and Disabled fills it light gray. Other
				// states leave it empty.
				if(state == ControlState.CheckedDown || state == ControlState.CheckedNormal || state == ControlState.CheckedRollOver)
				{
					dc.Graphics.FillEllipse(new SolidBrush(FillColor), rect);
				}
				else if(state == ControlState.Disabled)
				{
					dc.Graphics.FillEllipse(new SolidBrush(DisabledColor), rect);
				}
				dc.Graphics.SmoothingMode = ogSmooth;
			}
		}
	}
}
