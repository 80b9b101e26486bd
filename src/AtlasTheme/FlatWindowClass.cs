/*
 * Registers three page looks under System-group ids 0 to 2. Each look overrides CreatePart to
 * return its own Frame part whatever part is asked for. Each DrawPreview draws the Frame slot in
 * the Normal state and ignores the props and state it receives. Window1 and Window2 reuse
 * DfltWindow through its protected constructor to supply their own names. The frames differ in
 * background and border settings, and the modal look's frame also paints a fixed-color band with a
 * double line across its top.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
    public class FlatWindowClass : ThemeWindowClass
    {
        public FlatWindowClass(Theme theme) : base(theme, null)
        {
            AddSubClass(new DfltWindow(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
            AddSubClass(new Window1(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 1)));
            AddSubClass(new Window2(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 2)));
        }

        #region Submodules

        private class DfltWindow : ThemedWindow
        {
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                // Ignores part and returns a new mainPart for any request.
                return new mainPart(this);
            }

            private class mainPart : ThemePart
            {
                public mainPart(ThemeSubClass subClass)
                    : base(subClass, "Frame")
                {
                    // No literal background color, 0 as the reference's second argument; the
                    // border reference has neither a color nor a second value.
                    _prop.BgColor = new ThemeColorRef(null, 0);
                    _prop.BgGradient = ThemeGradient.None;
                    _prop.BorderColor = new ThemeColorRef(null, null);
                    _prop.BorderWidth = 0;
                    _prop.Shape = ShapeType.Rectangle;
                }
            }

            public DfltWindow(ThemeClass themeClass, ThemeSubClassId id) : this(themeClass, "Default Page", id) { }

            /// <summary>
            /// Lets Window1 and Window2 pass their own names while inheriting this class's
            /// behavior.
            /// </summary>
            protected DfltWindow(ThemeClass themeClass, string name, ThemeSubClassId id) : base(themeClass, name, id) { }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {                
                // Always draws with ControlState.Normal, so the preview does not follow the state
                // argument or use props.
                _parts[(int)ThemedWindow.Part.Frame].Draw(dc, rect, ControlState.Normal);
            }
        }

        private class Window1 : DfltWindow
        {
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new mainPart1(this);
            }

            private class mainPart1 : ThemePart
            {
                public mainPart1(ThemeSubClass subClass)
                    : base(subClass, "Frame")
                {
                    // Same as the default frame except that the background reference's second
                    // argument is 2.
                    _prop.BgColor = new ThemeColorRef(null, 2);
                    _prop.BgGradient = ThemeGradient.None;
                    _prop.BorderColor = new ThemeColorRef(null, null);
                    _prop.BorderWidth = 0;
                    _prop.Shape = ShapeType.Rectangle;
                }
            }

            public Window1(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Navigation Page", id) { }

            /// <summary>
            /// Adds nothing to the base DrawPart; it only forwards every argument.
            /// </summary>
            public override void DrawPart(AtomDC dc, int partIdx, Rectangle rect, ThemeProp props, ControlState state)
            {
                base.DrawPart(dc, partIdx, rect, props, state);
            }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                _parts[(int)ThemedWindow.Part.Frame].Draw(dc, rect, ControlState.Normal);
            }
        }

        private class Window2 : DfltWindow
        {
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new mainPart2(this);
            }

            private class mainPart2 : ThemePart
            {
                public mainPart2(ThemeSubClass subClass)
                    : base(subClass, "Frame")
                {
                    _prop.BgColor = new ThemeColorRef(null, 0);
                    _prop.BgGradient = ThemeGradient.None;
                    _prop.BorderColor = new ThemeColorRef(Color.Black, 0);
                    // The only frame here with a literal black border and a nonzero width.
                    _prop.BorderWidth = 1;
                    _prop.Shape = ShapeType.Rectangle;
                }

                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    // Paints the base frame first; the lines below then repaint the whole
                    // rectangle and overlay a top band.
                    base.Draw(dc, rect, props, state);

                    Rectangle bounds = rect;

                    // Each Get* call resolves a value from _prop together with the caller's props,
                    // and both colors are then adjusted for state.
                    Brush bgBrush = ThemeHelper.CreateBrush(bounds, _prop.GetBgGradient(props),
                        ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));
                    int borderWidth = _prop.GetBorderWidth(props);
                    Pen borderPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state),
                        borderWidth, ThemeLineStyle.Solid);
                    ThemeHelper.DrawShape(dc.Graphics, bounds, bgBrush, borderPen);

                    // now draw the overlay section
                    int ymark = 75;

                    // The band height is a quarter of the height, capped at 75. A height of 200
                    // gives 50, and 400 gives 100, capped to 75. Integer division makes 203 give
                    // 50.
                    if (bounds.Height/4 < ymark)
                    {
                        ymark = bounds.Height/4;
                    }

                    Color fillColor = Color.FromArgb(0xFF, 0xFF, 0x00);
                    Color topColor = Color.Black;

                    // The filled band stops 2 pixels short of ymark, so it is 48 tall when ymark
                    // is 50.
                    Rectangle rectTop = new Rectangle(bounds.X, bounds.Y, bounds.Width, ymark-2);
                    ThemeHelper.DrawShape(dc.Graphics, rectTop, fillColor, Color.Black, 1, ThemeLineStyle.Solid);

                    Point edgePt1 = new Point(bounds.X, bounds.Y + (ymark-2));
                    Point edgePt2 = new Point(bounds.Right, bounds.Y + (ymark-2));

                    // Two 1-pixel lines at offsets ymark-2 and ymark-1 from the top form a 2-pixel
                    // rule along the band's lower edge, spanning the full width.
                    dc.Graphics.DrawLine(new Pen(topColor, 1), edgePt1, edgePt2);
                    dc.Graphics.DrawLine(new Pen(topColor, 1), new Point(edgePt1.X, edgePt1.Y+1), new Point(edgePt2.X, edgePt2.Y+1));
                }
            }

            public Window2(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Modal Page", id) { }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                _parts[(int)ThemedWindow.Part.Frame].Draw(dc, rect, ControlState.Normal);
            }
        }

        #endregion Submodules
    }
}
