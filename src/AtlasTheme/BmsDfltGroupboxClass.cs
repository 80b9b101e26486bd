/*
 * Paints group boxes for the theme through two system subclasses: a default box and a hidden box.
 * The default box draws a rounded body first and then a rounded title band over its top edge.
 * Title height is derived from the title font size, border width and the theme's groupbox radius.
 * Both drawing and the client-area calculation use the same height formula, so content starts
 * below the title band. The hidden box paints neither frame nor text.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
    using PelteMex.Themes;

    public class BmsDfltGroupboxClass : ThemeGroupboxClass
    {
        public BmsDfltGroupboxClass(Theme theme)
            : base(theme, null)
        {
            // Subclass ids 0 and 1 in the System group tell the default and hidden variants apart.
            AddSubClass(new DfltGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
            AddSubClass(new HiddenGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0)));

        }

        private class DfltGroupbox : ThemedGroupbox
        {
            /// <summary>
            /// Used as a multiplier on the font size: a 12 pt title gives 12 * 5 / 2 = 30 px of
            /// title band, and integer division gives 13 * 5 / 2 = 32.
            /// </summary>
            private const int _margin = 5;

            private ThemeProp _titleProp;

            public DfltGroupbox(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Group Box", id)
            {
                // The body uses _prop and the title band uses _titleProp; both casts need the
                // owning theme to be a BmsDfltTheme.
                _prop = ((BmsDfltTheme)_theme).GroupboxBodyProps;
                _titleProp = ((BmsDfltTheme)_theme).GroupboxProps;
            }

            private void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, int txtSize, int borderWidth, int borderRadius)
            {

                int titleHeight = txtSize * _margin / 2;
                Rectangle titleRect = rect;
                titleRect.Height = titleHeight;

                Rectangle bodyRect = rect;
                // The body starts borderWidth above the title's bottom, so the two borders overlap
                // into one line; with Y = 0, Height = 100, titleHeight = 30 and borderWidth = 2,
                // the body runs from 28 to 100.
                bodyRect.Y += titleHeight - borderWidth;
                bodyRect.Height -= titleHeight - borderWidth;

                GraphicsPath path = ThemeHelper.RoundRect(bodyRect, ThemeHelper.RoundRectLocation.Bottom, borderRadius, borderWidth);
                ThemeHelper.DrawThemeShape(dc, path, _prop, props, state);

                // The title band is painted after the body, so its border covers the overlapped
                // strip of the body's top edge.
                path = ThemeHelper.RoundRect(titleRect, ThemeHelper.RoundRectLocation.Top, borderRadius, borderWidth);
                ThemeHelper.DrawThemeShape(dc, path, _titleProp, props, state);
            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                int txtSize = _titleProp.GetFontSize(props);
                int borderWidth = _prop.GetBorderWidth(props);
                int borderRadius = ((BmsDfltTheme)_theme).GroupboxRadius;

                Draw(dc, rect, props, state, txtSize, borderWidth, borderRadius);
            }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // This value is passed as the font size, so the preview title band is 5 * 5 / 2 =
                // 12 px high, whatever the real theme font is.
                int margin = 5;
                int borderWidth = 1;
                int borderRadius = 2;

                Draw(dc, rect, props, state, margin, borderWidth, borderRadius);
            }

            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            {
                int txtSize = _titleProp.GetFontSize(props);
                int borderRadius = ((BmsDfltTheme)_theme).GroupboxRadius;

                // The text is kept clear of the rounded corners by the radius on each side, and
                // moved down a quarter of the font size with half the font size taken off the
                // height.
                rect.X += borderRadius;
                rect.Width -= borderRadius * 2;
                rect.Y += txtSize / 4;
                rect.Height -= txtSize / 2;

                StringFormat stringFormat = new StringFormat();
                stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                stringFormat.FormatFlags = StringFormatFlags.NoWrap;//Don't scroll if it gets too big, just cut off

                ThemeHelper.DrawThemeText(dc, text, rect, _titleProp, props, state, stringFormat);
            }

            public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
            {
                switch (rectType)
                {
                    // With font size 12, radius 8 and border width 2, the title height is 30 and
                    // the side inset is max(4, 2) = 4; the border width here comes from the title
                    // props, not the body props.
                    case ThemeRect.Client:
                        // figure out an inset that is based on group title height 
                        // so it is proportional
                        int titleHeight = _titleProp.GetFontSize(props) * _margin / 2;

                        // The width of the border
                        int borderWidth = _titleProp.GetBorderWidth(props);

                        // The bigger number of the two
                        int radius = ((BmsDfltTheme)_theme).GroupboxRadius;
                        int inset = Math.Max(radius / 2, borderWidth);

                        // Returning a rectangle this much smaller than the original
                        return ThemeHelper.InsetRect(rect, inset, inset, titleHeight + 2, inset);
                    default:
                        return rect;
                }
            }
        }

        /// <summary>
        /// Only Draw and DrawText are overridden as no-ops, so the client rectangle comes from the
        /// base class unchanged.
        /// </summary>
        private class HiddenGroupbox : ThemedGroupbox
        {
            public HiddenGroupbox(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Hidden Group Box", id)
            {
            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // don't draw
            }

            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            {
                // don't draw text
            }
        }
    }
}
