/*
 * Supplies the background frames for four kinds of system page (a main page, a main page with a
 * shadow under a top toolbar, and modal pages with and without a title bar) and registers each of
 * them with the theme. Each window kind overrides CreatePart to return its own frame part. That
 * part's constructor runs after the shared base constructor and replaces its default colours,
 * gradient, border and shape. The modal parts shrink the drawing rectangle with
 * SystemPagesThemeHelper.AdjustForPageShadow, paint inside it, and then draw the shadow against
 * the original rectangle.
 */
using PelteMex.Themes;
using PelteMex.Core;
using System.Drawing;

namespace PelteMex.AtlasTheme
{
    /// <summary>
    /// Its constructor builds the full set of sub-classes, so the set of available page styles is
    /// fixed once the theme creates this class.
    /// </summary>
    public class SystemPagesWindowClass : ThemeWindowClass
    {
        public SystemPagesWindowClass(Theme theme)
        : base(theme, null)
        {
            // Every sub-class id uses the System group, 0 as the middle value, and the
            // WindowSubClassId value cast to int, so an id's number comes from the enum member's
            // position.
            AddSubClass(new WindowMain(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)WindowSubClassId.Main)));
            AddSubClass(new WindowModalTitled(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)WindowSubClassId.ModalTitled)));
            AddSubClass(new WindowModalHeadless(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)WindowSubClassId.ModalHeadless)));
            // The shadow variant is registered under MainForToolbar, so that enum value selects
            // this class.
            AddSubClass(new WindowMainForShadow(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, (int)WindowSubClassId.MainForToolbar)));
        }

        /// <summary>
        /// The members take the implicit values 0 to 3, so reordering or inserting members changes
        /// the ids used at registration.
        /// </summary>
        internal enum WindowSubClassId
        {
            Main,
            ModalTitled,
            ModalHeadless,
            MainForToolbar,
        }

        private class BaseWindow : ThemedWindow
        {
            public BaseWindow(ThemeClass themeClass, string name, ThemeSubClassId id)
            : base(themeClass, name, id)
            {
            }

            /// <summary>
            /// The preview ignores props and state and always draws the Frame part in the Normal
            /// state.
            /// </summary>
            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                _parts[(int)Part.Frame].Draw(dc, rect, ControlState.Normal);
            }

            /// <summary>
            /// The requested part is ignored, so every part the window asks for is a frame part.
            /// </summary>
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new baseMainPart(this);
            }

            /// <summary>
            /// Sets the defaults: plain white, no gradient, zero border width and a plain
            /// rectangle. Derived parts overwrite these in their own constructors.
            /// </summary>
            protected class baseMainPart : ThemePart
            {
                public baseMainPart(ThemeSubClass subClass)
                : base(subClass, "Frame")
                {
                    _prop.BgColor = new ThemeColorRef(Color.White);
                    _prop.BgGradient = ThemeGradient.None;
                    _prop.BorderColor = new ThemeColorRef(null, null, 0);
                    _prop.BorderWidth = 0;
                    _prop.Shape = ShapeType.Rectangle;
                }
            }
        }

        private class WindowMain : BaseWindow
        {
            public WindowMain(ThemeClass themeClass, ThemeSubClassId id)
            : base(themeClass, "Main Page", id)
            {
            }
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new myMainPart(this);
            }
            /// <summary>
            /// Replaces the white default with a downward gradient from light grey (249) to a
            /// darker grey (228), with no border.
            /// </summary>
            protected new class myMainPart : baseMainPart
            {
                public myMainPart(ThemeSubClass subClass)
                : base(subClass)
                {
                    _prop.BgColor = new ThemeColorRef(Color.FromArgb(255, 249, 249, 249));
                    _prop.BgGradient = ThemeGradient.Down;
                    _prop.BgGradientColor = new ThemeColorRef(Color.FromArgb(255, 228, 228, 228));
                    _prop.BorderColor = new ThemeColorRef(null, null, 0);
                    _prop.BorderWidth = 0;
                    _prop.Shape = ShapeType.Rectangle;
                }
            }
        }

        private class WindowMainForShadow : BaseWindow
        {
            public WindowMainForShadow(ThemeClass themeClass, ThemeSubClassId id)
            : base(themeClass, "Main Page (assumes toolbar across top)", id)
            {
            }
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new myMainPart(this);
            }
            /// <summary>
            /// Has the same fill as the main page. Draw then adds a fading shadow line along the
            /// top edge.
            /// </summary>
            protected new class myMainPart : baseMainPart
            {
                public myMainPart(ThemeSubClass subClass)
                : base(subClass)
                {
                    _prop.BgColor = new ThemeColorRef(Color.FromArgb(255, 249, 249, 249));
                    _prop.BgGradient = ThemeGradient.Down;
                    _prop.BgGradientColor = new ThemeColorRef(Color.FromArgb(255, 228, 228, 228));
                    _prop.BorderColor = new ThemeColorRef(null, null, 0);
                    _prop.BorderWidth = 0;
                    _prop.Shape = ShapeType.Rectangle;
                }
                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    // The base fill runs first so that the shadow lines are painted over it.
                    base.Draw(dc, rect, props, state);
                    // Three one-pixel black lines with alpha 128, 64 and 32 fade downward. For
                    // example, with rect.Y = 10 they fall on rows 10, 11 and 12.
                    Pen pen = ThemeHelper.CreatePen(Color.FromArgb(128, 0, 0, 0), 1, ThemeLineStyle.Solid);
                    dc.Graphics.DrawLine(pen, rect.X, rect.Y, rect.Right, rect.Y);
                    pen = ThemeHelper.CreatePen(Color.FromArgb(64, 0, 0, 0), 1, ThemeLineStyle.Solid);
                    dc.Graphics.DrawLine(pen, rect.X, rect.Y + 1, rect.Right, rect.Y + 1);
                    pen = ThemeHelper.CreatePen(Color.FromArgb(32, 0, 0, 0), 1, ThemeLineStyle.Solid);
                    dc.Graphics.DrawLine(pen, rect.X, rect.Y + 2, rect.Right, rect.Y + 2);
                }
            }
        }

        private class WindowModalTitled : BaseWindow
        {
            public WindowModalTitled(ThemeClass themeClass, ThemeSubClassId id)
            : base(themeClass, "Modal Page (with title)", id)
            {
            }
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new myMainPart(this);
            }
            /// <summary>
            /// The defaults matter here because Draw reads the body fill, gradient and border back
            /// through _prop with props.
            /// </summary>
            protected new class myMainPart : baseMainPart
            {
                public myMainPart(ThemeSubClass subClass)
                : base(subClass)
                {
                    _prop.BgColor = Color.FromArgb(0xff, 0xec, 0xec, 0xec);
                    _prop.BgGradient = ThemeGradient.Down;
                    _prop.BgGradientColor = Color.FromArgb(0xff, 0xc3, 0xc3, 0xc3);
                    _prop.BorderColor = Color.FromArgb(0xff, 0xc3, 0xc3, 0xc3);
                    _prop.BorderWidth = 1;
                    _prop.Shape = ShapeType.RoundedRect1;
                }
                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    Rectangle bgRect = rect;
                    // AdjustForPageShadow changes bgRect through ref, so the page is painted
                    // inside it while the full rect is kept for the shadow.
                    SystemPagesThemeHelper.AdjustForPageShadow(ref bgRect);

                    int itsTitleHeight = 60;
                    int itsCornersDiameter = 6;
                    // The title takes at most a quarter of the height, using integer division.
                    // With a height of 200, 200/4 = 50 < 60, so the title is 50 and the corners
                    // are 3. With a height of 240, 240/4 = 60, so the defaults of 60 and 6 stay.
                    if (rect.Height / 4 < itsTitleHeight)
                    {
                        itsTitleHeight = rect.Height / 4;
                        itsCornersDiameter = 3;
                    }

                    //Draw the dark gray title area
                    Rectangle titleRect = bgRect;
                    // Only the height changes, so the title keeps the shadow-adjusted X, Y and
                    // width.
                    titleRect.Height = itsTitleHeight;
                    Color titleAreaColor = Color.FromArgb(0xff, 0x40, 0x40, 0x40);
                    // Both gradient ends use the same colour, so the title is a solid fill.
                    Brush titleAreaBrush = ThemeHelper.CreateBrush(titleRect, ThemeGradient.None, titleAreaColor, titleAreaColor);
                    // A transparent zero-width pen draws the title without a visible outline.
                    Pen titlePenBorder = ThemeHelper.CreatePen(Color.Transparent, 0, ThemeLineStyle.Solid);
                    // Only the top corners are rounded, so the title joins the body below it
                    // without a visible seam.
                    ThemeHelper.DrawShape(dc.Graphics, titleRect, ThemeHelper.RoundRectLocation.Top, itsCornersDiameter, titleAreaBrush, titlePenBorder);

                    Rectangle area = bgRect;
                    // The body starts at the title height measured from bgRect.Y, so any top
                    // offset from the shadow adjustment is carried into the body's start.
                    area.Y = bgRect.Y + itsTitleHeight;
                    // The body height is reduced by the same title height, so title plus body fill
                    // bgRect.
                    area.Height -= itsTitleHeight;
                    area.Width += 1; // Hack for rounding error workaround in CreateBrush
                    // Draw Background
                    Brush bgBrush = ThemeHelper.CreateBrush(area, _prop.GetBgGradient(props),
                        ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));

                    // Pen for Border
                    int borderWidth = _prop.GetBorderWidth(props);
                    // The border colour passes through StateColor with the current state, as the
                    // fill colour does.
                    Pen bgPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);

                    // Draw (bottom part)
                    ThemeHelper.DrawShape(dc.Graphics, area, ThemeHelper.RoundRectLocation.Bottom, itsCornersDiameter, bgBrush, bgPen);

                    // The shadow uses the same corner diameter as the page, so it follows the 3 or
                    // 6 rounding chosen above.
                    SystemPagesThemeHelper.DrawPageShadow(dc, rect, itsCornersDiameter);
                }
            }
        }

        private class WindowModalHeadless : BaseWindow
        {
            public WindowModalHeadless(ThemeClass themeClass, ThemeSubClassId id)
            : base(themeClass, "Modal Page (no title)", id)
            {
            }
            protected override ThemePart CreatePart(ThemedWindow.Part part)
            {
                return new myMainPart(this);
            }
            protected new class myMainPart : baseMainPart
            {
                public myMainPart(ThemeSubClass subClass)
                : base(subClass)
                {
                    // Uses the same colours, border and rounded shape as the titled modal, but has
                    // no title area.
                    _prop.BgColor = Color.FromArgb(0xff, 0xec, 0xec, 0xec);
                    _prop.BgGradient = ThemeGradient.Down;
                    _prop.BgGradientColor = Color.FromArgb(0xff, 0xc3, 0xc3, 0xc3);
                    _prop.BorderColor = Color.FromArgb(0xff, 0xc3, 0xc3, 0xc3);
                    _prop.BorderWidth = 1;
                    _prop.Shape = ShapeType.RoundedRect1;
                }

                /// <summary>
                /// The whole adjusted rectangle is filled as one shape with all four corners
                /// rounded.
                /// </summary>
                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    Rectangle bgRect = rect;
                    SystemPagesThemeHelper.AdjustForPageShadow(ref bgRect);

                    // Brush
                    Brush bgBrush = ThemeHelper.CreateBrush(bgRect, _prop.GetBgGradient(props),
                        ThemeHelper.StateColor(_prop.GetBgColor(props), state), _prop.GetBgGradientColor(props));

                    // Pen
                    int borderWidth = _prop.GetBorderWidth(props);
                    Pen bgPen = ThemeHelper.CreatePen(ThemeHelper.StateColor(_prop.GetBorderColor(props), state), borderWidth, ThemeLineStyle.Solid);

                    // Unlike the titled modal, the diameter stays 6 whatever the height.
                    int itsCornersDiameter = 6;
                    // Draw
                    ThemeHelper.DrawShape(dc.Graphics, bgRect, ThemeHelper.RoundRectLocation.All, itsCornersDiameter, bgBrush, bgPen);

                    // As in the titled variant, the shadow is drawn last, against the unadjusted
                    // rect.
                    SystemPagesThemeHelper.DrawPageShadow(dc, rect, itsCornersDiameter);
                }
            }
        }
    }
}
