/*
 * Supplies the flat look of check boxes and radio buttons. The class-level CreatePart builds four
 * drawing parts: check frame, check mark, radio frame and radio check. These parts take their
 * properties, and the frames also their radius, from the theme cast to FlatTheme, so the casts
 * fail for any other theme. Each part asks the shared GetCheckBrushAndPen helper for a brush and
 * pen. Frame parts always get them, while the mark parts get them only in four CheckFrame_ states
 * and otherwise draw nothing. The registered subclass draws nothing itself and only adds a
 * transparent background part.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class FlatStateControlClass : ThemeStateControlClass
	{
		public FlatStateControlClass( Theme theme ) : base(theme, null)
		{
            _supportsStyleSet = true;
			AddSubClass( new DfltStateControl( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 0 ) ) );
		}
        /// <summary>
        /// Only the four listed parts are replaced; any other Part value falls back to the base
        /// class's part.
        /// </summary>
        protected override PelteMex.Themes.ThemePart CreatePart(PelteMex.Themes.ThemeStateControlClass.Part part)
        {
            switch (part)
            {
                case Part.CheckFrame:
                    return new DfltCheckFramePart(this);
                case Part.CheckCheck:
                    return new DfltCheckCheckPart(this);
                case Part.RadioFrame:
                    return new DfltRadioFramePart(this);
                case Part.RadioRadio:
                    return new DfltRadioCheckPart(this);
                default:
                    return base.CreatePart(part);
            }
        }

        private class DfltStateControl : ThemedStateControl
        {
            /// <summary>
            /// Builds only the Background part for this subclass; every other part slot is left
            /// null.
            /// </summary>
            protected override ThemePart CreatePart(ThemeStateControlClass.Part part)
            {
                if (part == Part.Background)
                    return new BackgroundPart(this);
                return null;
            }
            public DfltStateControl(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Default Check Box", id) { }
            /// <summary>
            /// The body is empty, so drawing this subclass directly paints nothing.
            /// </summary>
            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
            }

            private class BackgroundPart : ThemePart
            {
                public BackgroundPart(ThemeSubClass subClass)
                    : base(subClass, "BackgroundPart")
                {
                    // Background and border are both transparent, so this part leaves the area
                    // underneath visible.
                    _prop.BgColor = Color.Transparent;
                    _prop.BorderColor = Color.Transparent;
                }
            }
        }

        /// <summary>
        /// Base for the four class-level parts. The derived constructors replace _prop with a
        /// properties object held by the FlatTheme, so GetCheckBrushAndPen works from those
        /// theme-level settings.
        /// </summary>
        private class DfltStatePart : ThemePart
        {

            public DfltStatePart(ThemeClass themeClass, string name)
                : base(themeClass, name) { }

            /// <summary>
            /// Frame callers pass isFrame true and always get a brush and pen. Mark callers pass
            /// false and get them only when state is one of the four CheckFrame_ states tested.
            /// Otherwise both outputs are null, and the callers return without drawing.
            /// </summary>
            public void GetCheckBrushAndPen(ControlState state, bool isFrame, Rectangle rect, out Brush bgBrush, out Pen borderPen)
            {
                if (isFrame || state == ControlState.CheckFrame_DisabledChecked || state == ControlState.CheckFrame_Checked ||
                    state == ControlState.CheckFrame_Disabled || state == ControlState.CheckFrame_DisabledUnchecked)
                {
                    Color bgColor = _prop.BgColor;
                    Color borderColor = _prop.BorderColor;
                    ThemeGradient gradient = _prop.BgGradient;
                    // Both colors pass through ThemeHelper.StateColor, so the brush and pen follow
                    // the control state given.
                    bgColor = ThemeHelper.StateColor(bgColor, state);
                    borderColor = ThemeHelper.StateColor(borderColor, state);

                    // With no gradient the fill is solid. Any other gradient builds a brush over
                    // rect from the state-adjusted color and the unadjusted BgGradientColor.
                    if (gradient == ThemeGradient.None)
                    {
                        bgBrush = new SolidBrush(bgColor);
                    }
                    else
                    {
                        bgBrush = ThemeHelper.CreateBrush(rect, gradient, bgColor, _prop.BgGradientColor);
                    }

                    // The cast drops any fraction of BorderWidth, so a width of 1.5 yields a
                    // 1-pixel pen.
                    borderPen = new Pen(borderColor, (int)_prop.BorderWidth);
                }
                else
                {
                    bgBrush = null;
                    borderPen = null;
                }
            }
        }

        private class DfltCheckFramePart : DfltStatePart
        {
            public DfltCheckFramePart(ThemeClass themeClass) : base(themeClass, "CheckFramePart") { _prop = ((FlatTheme)_theme).CheckFrameProps; }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // The corner radius comes from the theme, not from _prop.
                int radius = ((FlatTheme)_theme).CheckFrameRadius;
                Brush bgBrush;
                Pen borderPen;
                GetCheckBrushAndPen(state, true, rect, out bgBrush, out borderPen);
                // A null brush means the helper declined to draw; with isFrame true this does not
                // happen here.
                if (bgBrush == null) return;
                ThemeHelper.DrawShape(dc.Graphics, rect, radius, bgBrush, borderPen);
            }

            public override int GetPartThickness()
            {
                // The reported thickness is the frame's border width plus 3, so a border of 2
                // gives 5.
                return (int)((FlatTheme)_theme).CheckFrameProps.BorderWidth + 3;
            }
        }

        private class DfltCheckCheckPart : DfltStatePart
        {
            public DfltCheckCheckPart(ThemeClass themeClass) : base(themeClass, "CheckCheckPart") { _prop = ((FlatTheme)_theme).CheckCheckProps; }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // The mark is the theme's shared Checkmark shape, drawn only in the states that
                // yield a brush.
                ThemeShape checkmark = _theme.Shapes[ShapeType.Checkmark];
                Brush bgBrush;
                Pen borderPen;
                GetCheckBrushAndPen(state, false, rect, out bgBrush, out borderPen);
                if (bgBrush == null) return;
                checkmark.Draw(dc, rect, bgBrush, borderPen);
            }
        }

        private class DfltRadioFramePart : DfltStatePart
        {
            public DfltRadioFramePart(ThemeClass themeClass) : base(themeClass, "RadioFramePart") { _prop = ((FlatTheme)_theme).RadioFrameProps; }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // Uses the same CheckFrameRadius as the check frame, but fills the path from
                // ThemeHelper.Capsule instead of calling DrawShape with a radius.
                int radius = ((FlatTheme)_theme).CheckFrameRadius;
                Brush bgBrush;
                Pen borderPen;
                GetCheckBrushAndPen(state, true, rect, out bgBrush, out borderPen);
                if (bgBrush == null) return;
                GraphicsPath path = ThemeHelper.Capsule(rect, radius);
                // A null path skips drawing entirely.
                if (path == null) return;
                ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
            }

            public override int GetPartThickness()
            {
                // Border width plus 5, two more than the check frame, so a border of 1 gives 6.
                return (int)((FlatTheme)_theme).RadioFrameProps.BorderWidth + 5;
            }
        }

        private class DfltRadioCheckPart : DfltStatePart
        {
            /// <summary>
            /// Passed to Capsule in the position where the radio frame passes its radius, so the
            /// radio check's capsule always uses 1 there.
            /// </summary>
            private const int BorderWidth = 1;

            public DfltRadioCheckPart(ThemeClass themeClass) : base(themeClass, "RadioCheckPart") 
            { 
                _prop = ((FlatTheme)_theme).RadioCheckProps; 
            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                Brush bgBrush;
                Pen borderPen;
                GetCheckBrushAndPen(state, false, rect, out bgBrush, out borderPen);
                // Draws only in the states where the helper returned a brush, and only if Capsule
                // returned a path.
                if (bgBrush == null) return;
                GraphicsPath path = ThemeHelper.Capsule(rect, BorderWidth);
                if (path == null) return;
                ThemeHelper.DrawShape(dc.Graphics, path, bgBrush, borderPen);
            }
        }
    }
}
