using System.Drawing;
using System.Drawing.Drawing2D;


using PelteMex.Core;
using PelteMex.Themes;
using System;




namespace PelteMex.AtlasTheme
{
    /// <summary>
    /// Group box theme class with two subclasses: a visible default box with a title bar, and a
    /// hidden box that draws nothing.
    /// </summary>
    public class CompassGroupboxClass : ThemeGroupboxClass
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="theme"></param>
        public CompassGroupboxClass(Theme theme)
            : base(theme, null)
        {
            // Both subclasses sit in the System group and differ only in the second id number (0
            // and 1), so each pair of numbers must stay unique within this class.
            AddSubClass(new DfltGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
            AddSubClass(new HiddenGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 1, 0)));
        }

        /// <summary>
        /// Default class for group boxes
        /// </summary>
        private class DfltGroupbox : ThemedGroupbox
        {
            /// <summary>
            /// Not read by any member of DfltGroupbox.
            /// </summary>
            private const int _margin = 5;
            private ThemeProp _titleProp;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="themeClass"></param>
            /// <param name="id"></param>
            public DfltGroupbox(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Default Group Box", id)
            {
                // The props are taken from the owning theme, so this class only works under a
                // CompassTheme; under any other theme the cast throws.
                _prop = ((CompassTheme)_theme).GroupboxBodyProps;
                _titleProp = ((CompassTheme)_theme).GroupboxProps;
            }

            /// <summary>
            /// Basic drawing routine for a the bezel of the group box 
            /// </summary>
            /// <param name="dc">AtomDC to draw to </param>
            /// <param name="rect">rect to draw in</param>
            /// <param name="state">state to draw with</param>
            private void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, int txtSize, int borderWidth, int borderRadius)
            {

                //  we want the title bar to stretch to the top of the control
                int titleHeight = txtSize * 5 / 2;

                // The title bar takes the top titleHeight pixels. The body starts borderWidth
                // pixels higher than the title's bottom edge, so the two borders overlap instead
                // of leaving a gap. With height 100, titleHeight 35 and borderWidth 2, the body
                // runs from Y+33 with height 67.
                Rectangle titleRect = rect;
                titleRect.Height = titleHeight;
                Rectangle bodyRect = rect;
                bodyRect.Y += titleHeight - borderWidth;
                bodyRect.Height -= titleHeight - borderWidth;

                // The body is drawn first and the title last, so the title's border covers the
                // overlapping strip.
                var bodyPath = ThemeHelper.RoundRect(bodyRect, ThemeHelper.RoundRectLocation.Bottom, borderRadius, borderWidth);
                ThemeHelper.DrawThemeShape(dc, bodyPath, _prop, props, state);


                var titlePath = ThemeHelper.RoundRect(titleRect, ThemeHelper.RoundRectLocation.Top, borderRadius, borderWidth);
                ThemeHelper.DrawThemeShape(dc, titlePath, _titleProp, props, state);
            }


            /// <summary>
            /// Basic drawing routine for a the bezel of the group box 
            /// </summary>
            /// <param name="dc">AtomDC to draw to </param>
            /// <param name="rect">rect to draw in</param>
            /// <param name="state">state to draw with</param>
            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // The title bar height comes from the title font size. With the default size 14,
                // the bar is 14 * 5 / 2 = 35 pixels.
                int txtSize = _titleProp.GetFontSize(props);

                // The border width comes from the body props and sets how far the body overlaps
                // the title.
                int borderWidth = _prop.GetBorderWidth(props);
                int radius = ((CompassTheme)_theme).GroupboxRadius;


                Draw(dc, rect, props, state, txtSize, borderWidth, radius);
            }

            // draws the preview shown when user is modifying.
            // we override to customize the preview size / line widths

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // Fixed small sizes keep the preview readable in a small swatch. The title bar is
                // 5 * 5 / 2 = 12 pixels, with integer division.
                int txtSize = 5;

                int borderWidth = 1;
                int radius = 2;


                Draw(dc, rect, props, state, txtSize, borderWidth, radius);
            }



            /// <summary>
            /// Groupbox's version of drawing text
            /// </summary>
            /// <param name="dc"></param>
            /// <param name="rect"></param>
            /// <param name="props"></param>
            /// <param name="state"></param>
            /// <param name="text"></param>
            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            {
                // Uses the same font size as Draw, so the text lines up with the title bar drawn
                // there.
                int txtSize = _titleProp.GetFontSize(props);

                int radius = ((CompassTheme)_theme).GroupboxRadius;
                //  if we want this text to behave differently fiddle with this.
                rect.X += radius ;
                // Pulls the text in by the corner radius on each side so it stays clear of the
                // rounded corners. With radius 12, X moves by 12 and the width shrinks by 24.
                rect.Width -= radius * 2;
               
                // move the height of the rect down a bit
                rect.Y += txtSize / 4;
                // With font size 14, Y moves down by 3 and the height shrinks by 7, because
                // integer division gives 14 / 4 = 3 and 14 / 2 = 7.
                rect.Height -= txtSize / 2;

                // The title is kept on one line and cut with an ellipsis when it is too long, so
                // it never spills into the body.
                StringFormat fmt = new StringFormat();
                fmt.Trimming = StringTrimming.EllipsisCharacter;
                fmt.FormatFlags = StringFormatFlags.NoWrap;

                ThemeHelper.DrawThemeText(dc, text, rect, _titleProp, props, state, fmt);
            }


            /// <summary>
            /// Most complex part of a group box.  Need to adjust the client rect to a
            /// usable size and place.
            /// </summary>
            /// <param name="rectType">client rect, </param>
            /// <param name="rect"></param>
            /// <param name="props"></param>
            /// <returns></returns>
            public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
            {
                // Only the client rect is adjusted; every other rect type is returned unchanged.
                if (rectType == ThemeRect.Client)
                {
                    // This must match the title height used in Draw (font size * 5 / 2), or child
                    // controls will overlap the title bar.
                    int titleHeight = _titleProp.GetFontSize(props) * 5 / 2;
                    int borderWidth = _titleProp.GetBorderWidth(props);
                    // The side and bottom inset is the larger of half the radius and the border
                    // width. With radius 12 and border 2 it is max(6, 2) = 6. The border width
                    // here is read from the title props, not the body props.
                    int rectOffset = Math.Max(((CompassTheme)_theme).GroupboxRadius / 2, borderWidth);

                    // The top inset is titleHeight plus 2, which is 37 for font size 14.
                    return ThemeHelper.InsetRect(rect, rectOffset, rectOffset, titleHeight + 2, rectOffset);
                }

                return rect;
            }




        }




        /// <summary>
        /// Hidden class to create a nothing people can see, but we can do stuff in similar to the Group Box
        /// customization, we can also move it's contents around.
        /// </summary>
        private class HiddenGroupbox : ThemedGroupbox
        {
            /// <summary>
            /// Keeps the group box behaviour for its contents but paints neither a frame nor text.
            /// </summary>
            public HiddenGroupbox(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Hidden Group Box", id)
            {
            }

            /// <summary>
            /// don't want to draw anything in edit mode
            /// </summary>
            /// <param name="dc"></param>
            /// <param name="rect"></param>
            /// <param name="state"></param>
            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
            }

            /// <summary>
            /// again, don't draw anything in edit mode.
            /// </summary>
            /// <param name="dc"></param>
            /// <param name="rect"></param>
            /// <param name="props"></param>
            /// <param name="state"></param>
            /// <param name="text"></param>
            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            {

            }

        }

    }
}
