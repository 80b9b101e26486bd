/*
 * Supplies the Atlas theme's group box painters: one container class registers six subclass
 * painters, each keyed by a system subclass id, and each painter fills its theme props in its
 * constructor and then paints from them. The titled style draws a rounded body, a title band
 * across the top sized from the title font, a separator line and a final pass over the body. It
 * places its text and client area with the same title-rectangle calculation. The plain styles draw
 * one rounded shape, sometimes ringed by a thin outer border, and draw no text, and one registered
 * painter draws nothing. Derived painters change props only after their base constructor has set
 * them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
    public class VividGroupboxClass : ThemeGroupboxClass
    {
        /// <summary>
        /// Registers six painters, one per Theme.GroupboxTypes value in the System group, each
        /// built with this class as its owner; the hidden painter takes the second slot.
        /// </summary>
        public VividGroupboxClass(Theme theme)
            : base(theme, null)
        {
            AddSubClass(new VividGroupbox1(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.GroupboxTypes.vividgroup1, 0)));
            AddSubClass(new HiddenGroupbox(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.GroupboxTypes.vividgroup2, 0)));
            AddSubClass(new VividGroupbox2(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.GroupboxTypes.vividgroup3, 0)));
            AddSubClass(new VividGroupbox3(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.GroupboxTypes.vividgroup4, 0)));
            AddSubClass(new VividGroupbox4(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.GroupboxTypes.vividgroup5, 0)));
            AddSubClass(new VividGroupbox5(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.GroupboxTypes.vividgroup6, 0)));
        }

        /// <summary>
        /// Titled group box with two prop sets: GroupboxProps styles the title band and its text,
        /// and GroupboxBodyProps styles the bordered rounded body. _prop and _titleProp point at
        /// them, so lookups through the base class's _prop reach the body props.
        /// </summary>
        private class VividGroupbox1 : ThemedGroupbox
        {
            public ThemeProp GroupboxProps;
            public ThemeProp GroupboxBodyProps;
            public int GroupboxRadius;

            private ThemeProp _titleProp;

            /// <summary>
            /// Protected so VividGroupbox2 can pass its own name; the props are built and filled
            /// before _prop is replaced, so derived constructors, which run afterwards, overwrite
            /// these defaults.
            /// </summary>
            protected VividGroupbox1(ThemeClass themeClass, string name, ThemeSubClassId id)
                : base(themeClass, name, id)
            {
                GroupboxProps = new ThemeProp(_theme, null);
                GroupboxBodyProps = new ThemeProp(_theme, null);
                SetGroupboxProps();
                _prop = GroupboxBodyProps;
                _titleProp = GroupboxProps;
            }

            public VividGroupbox1(ThemeClass themeClass, ThemeSubClassId id)
                : this(themeClass, "Group Box 1", id)
            { }

            /// <summary>
            /// The title band has a downward gradient, no border and bold size 18 text in Text2;
            /// the body has a Background1 fill and a 3-pixel Accent2 border with rounded corners.
            /// </summary>
            protected void SetGroupboxProps()
            {
                GroupboxProps.BgColor = Color.FromArgb(0xff, 0x96, 0xb9, 0xfa);
                GroupboxProps.BgGradient = ThemeGradient.Down;
                GroupboxProps.BgGradientColor = Color.FromArgb(0x0a, 0x3c, 0x87);
                GroupboxProps.BorderColor = Color.FromArgb(0xff, 0x00, 0xaa, 0x8c);
                GroupboxProps.BorderWidth = 0;
                GroupboxProps.Shape = ShapeType.Rectangle;
                GroupboxProps.FontSize = 18;
                GroupboxProps.FontColor = new ThemeColorRef(null, (int)AtlasThemeColor.Text2, 0);
                GroupboxProps.FontBgColor = Color.Transparent;
                GroupboxProps.FontStyle = new ThemeEnumRef<FontStyle>(null, FontStyle.Bold);

                GroupboxBodyProps.BgColor = new ThemeColorRef(null, (int)AtlasThemeColor.Background1, 0);
                GroupboxBodyProps.BgGradient = ThemeGradient.None;
                GroupboxBodyProps.BorderColor = new ThemeColorRef(null, (int)AtlasThemeColor.Accent2, 0);
                GroupboxBodyProps.BorderWidth = 3;
                GroupboxBodyProps.Shape = ShapeType.RoundedRect1;
                GroupboxRadius = 6;    // Must be no bigger than 50% the height of a button
            }

            /// <summary>
            /// The band starts at rect, is moved up and left by half the border width and widened
            /// by the whole width so it covers the border, and is 5/2 of the font size tall.
            /// Example: txtSize 18 and borderWidth 3 give titleSize 45, X and Y minus 1 and Width
            /// plus 3.
            /// </summary>
            private Rectangle GetTitleRect(Rectangle rect, int txtSize, int borderWidth, int borderRadius)
            {
                int titleSize = txtSize * 5 / 2; // (Pixel sizes seem to work out to something like this)
                Rectangle titleRect = rect;
                titleRect.X -= borderWidth / 2;
                titleRect.Width += borderWidth;
                titleRect.Y -= borderWidth / 2;
                titleRect.Height = titleSize;

                rect.Height += borderWidth;
                return titleRect;
            }

            /// <summary>
            /// Paint order matters: the body goes first with _prop, then the title band over its
            /// top with _titleProp and only its top corners rounded, then the separator line at the
            /// band's bottom, then the body path again.
            /// </summary>
            private void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state,int txtSize, int borderWidth, int borderRadius)
            {
                GraphicsPath path = ThemeHelper.RoundRect(rect, ThemeHelper.RoundRectLocation.All, borderRadius, borderWidth);
                ThemeHelper.DrawThemeShape(dc, path, _prop, props, state);

                Rectangle titleRect = GetTitleRect(rect, txtSize, borderWidth, borderRadius);
                GraphicsPath titlePath = ThemeHelper.RoundRect(titleRect, ThemeHelper.RoundRectLocation.Top, borderRadius, borderRadius);
                ThemeHelper.DrawThemeShape(dc, titlePath, _titleProp, props, state);

                RectangleF titleBounds = titlePath.GetBounds();
                int y = (int)(titleBounds.Bottom - _prop.GetBorderWidth(props)) + _prop.GetBorderWidth(props);
                dc.Graphics.DrawLine(ThemeHelper.CreatePen(Color.White, 1, ThemeLineStyle.Solid), titleRect.Left, y, titleRect.Width, y);
                dc.Graphics.DrawLine(ThemeHelper.CreatePen(Color.Black, 1, ThemeLineStyle.Solid), titleRect.Left, y, titleRect.Width, y);

                // Cloning leaves the caller's props, or _prop when none are passed, unchanged
                // while BgColor is set to Color.Empty for this last pass over the body.
                ThemeProp bgProp = (ThemeProp)(props == null ? _prop : props).Clone();
                bgProp.BgColor = Color.Empty;
                ThemeHelper.DrawThemeShape(dc, path, _prop, bgProp, state);
            }

            /// <summary>
            /// Font size comes from the title props and border width from the body props, each
            /// through the caller's overrides; the radius is always GroupboxRadius.
            /// </summary>
            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                int txtSize = _titleProp.GetFontSize(props);
                int borderWidth = _prop.GetBorderWidth(props);
                int borderRadius = GroupboxRadius;

                Draw(dc, rect, props, state, txtSize, borderWidth, borderRadius);
            }

            /// <summary>
            /// Fixed small sizes for the preview: font size 5 gives a title band 12 pixels tall,
            /// with a 1-pixel border and radius 2.
            /// </summary>
            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                Draw(dc, rect, props, state, 5, 1, 2);
            }

            /// <summary>
            /// Uses the same GetTitleRect inputs as Draw, so the text is centred in the painted
            /// band; NoWrap with EllipsisCharacter keeps a long title on one line and cuts it with
            /// an ellipsis.
            /// </summary>
            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            {
                int txtSize = _titleProp.GetFontSize(props);
                int borderRadius = GroupboxRadius;
                int borderWidth = _prop.GetBorderWidth(props);
                Rectangle titleRect = GetTitleRect(rect, txtSize, borderWidth, borderRadius);

                StringFormat sf = new StringFormat();
                sf.Trimming = StringTrimming.EllipsisCharacter;
                sf.FormatFlags = StringFormatFlags.NoWrap;
                sf.Alignment = StringAlignment.Center;
                sf.LineAlignment = StringAlignment.Center;

                ThemeHelper.DrawThemeText(dc, text, titleRect, _titleProp, props, state, sf);
            }

            public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
            {
                if (rectType != ThemeRect.Client)
                    return rect;

                // In the VC++ Atlas theme, the calculations in this function are all wrong.  Account
                // for them here by offsetting the rectangle and making it smaller.
                int txtSize = _titleProp.GetFontSize(props);
                int borderWidth = _prop.GetBorderWidth(props);
                int borderRadius = GroupboxRadius;
                // The inset is half the radius or the border width, whichever is larger; the
                // defaults (radius 6, border 3) give 3 either way.
                int offset = Math.Max(borderRadius / 2, borderWidth);

                // The client area starts one pixel below the title band. Example with the defaults
                // and rect Y 0, Height 200: the band bottom is -1 + 45 = 44, so Y becomes 45 and
                // Height 200 - 45 - 3 = 152, before the inset of 3 on each side.
                rect.Y = GetTitleRect(rect, txtSize, borderWidth, borderRadius).Bottom + 1;
                rect.Height = rect.Height - rect.Y - borderWidth;

                Rectangle newRect = ThemeHelper.InsetRect(rect, offset, offset, offset, offset);

                return newRect;
            }
        }

        /// <summary>
        /// Same as Group Box 1, except that the body fill uses the Background2 theme colour, set
        /// after the base constructor has filled the props.
        /// </summary>
        private class VividGroupbox2 : VividGroupbox1
        {
            public VividGroupbox2(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Group Box 2", id)
            {
                GroupboxBodyProps.BgColor = new ThemeColorRef(null, (int)AtlasThemeColor.Background2, 0);
            }
        }

        /// <summary>
        /// Untitled group box: one prop set gives a rounded shape with a half-transparent white
        /// fill and a solid white border, drawn in a single pass.
        /// </summary>
        private class VividGroupbox3 : ThemedGroupbox
        {
            public ThemeProp GroupboxProps;
            public int GroupboxRadius;

            protected VividGroupbox3(ThemeClass themeClass, string name, ThemeSubClassId id)
                : base(themeClass, name, id)
            {
                GroupboxProps = new ThemeProp(_theme, null);
                SetGroupboxProps();
                _prop = GroupboxProps;
            }

            public VividGroupbox3(ThemeClass themeClass, ThemeSubClassId id)
                : this(themeClass, "Group Box 3", id)
            { }

            protected void SetGroupboxProps()
            {
                GroupboxProps.BgColor = Color.FromArgb(128, 255, 255, 255);
                GroupboxProps.BorderColor = Color.FromArgb(255, 255, 255, 255);
                GroupboxProps.BorderWidth = 3;
                GroupboxRadius = 3;
            }

            private void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, int borderWidth, int borderRadius)
            {
                GraphicsPath path = ThemeHelper.RoundRect(rect, ThemeHelper.RoundRectLocation.All, borderRadius, borderWidth);
                ThemeHelper.DrawThemeShape(dc, path, _prop, props, state);
            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                int borderWidth = _prop.GetBorderWidth(props);
                int borderRadius = GroupboxRadius;

                Draw(dc, rect, props, state, borderWidth, borderRadius);
            }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // The preview uses border width 5 and radius 2 whatever the props say.
                Draw(dc, rect, props, state, 5, 2);
            }

            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            {
                // Do nothing.  This group box type should not ever have text.
            }

            public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
            {
                if (rectType != ThemeRect.Client)
                    return rect;

                // In the VC++ Atlas theme, the calculations in this function are all wrong.  Account
                // for them here by offsetting the rectangle and making it smaller.
                int borderWidth = _prop.GetBorderWidth(props);
                // The defaults give max(3 / 2 = 1, 3) = 3 pixels on each side; Group Box 4's
                // border of 4 gives 4.
                int offset = Math.Max(GroupboxRadius / 2, borderWidth);

                return ThemeHelper.InsetRect(rect, offset, offset, offset, offset); ;
            }
        }

        /// <summary>
        /// Group Box 3's shape with its own fill, a thicker white border and a thin grey ring drawn
        /// around it.
        /// </summary>
        private class VividGroupbox4 : VividGroupbox3
        {
            const int OuterBorderWidth = 1;
            const int InnerBorderWidth = 3;

            public VividGroupbox4(ThemeClass themeClass, ThemeSubClassId id)
                : this(themeClass, "Group Box 4", id)
            { }

            /// <summary>
            /// Runs after VividGroupbox3's constructor, so these values replace its fill, border
            /// colour and width of 3; InnerBorderColor has to be set before it is copied into
            /// BorderColor.
            /// </summary>
            protected VividGroupbox4(ThemeClass themeClass, string name, ThemeSubClassId id)
                : base(themeClass, name, id)
            {
                OuterBorderColor = Color.FromArgb(0xff, 0x6e, 0x6e, 0x6e);
                InnerBorderColor = Color.White;
                GroupboxProps.BgColor = Color.FromArgb(0xff, 0x86, 0xaa, 0xdc);
                GroupboxProps.BorderColor = InnerBorderColor;
                GroupboxProps.BorderWidth = 4;
            }

            public Color OuterBorderColor { get; set; }
            public Color InnerBorderColor { get; set; }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // Base draw first, then the ring on top. extra is half the border width, so with
                // width 4 the rectangle is inset by -2; the ring uses OuterBorderColor at
                // OuterBorderWidth and is given no fill.
                base.Draw(dc, rect, props, state);
                int borderWidth = _prop.GetBorderWidth(props);
                int borderRadius = GroupboxRadius;

                int extra = borderWidth / 2;
                Rectangle outerPath = ThemeHelper.InsetRect(rect, -extra);

                GraphicsPath path = ThemeHelper.RoundRect(outerPath, ThemeHelper.RoundRectLocation.All, borderRadius, borderWidth);
                ThemeHelper.DrawShape(dc.Graphics, path, null, ThemeHelper.CreatePen(OuterBorderColor, OuterBorderWidth, ThemeLineStyle.Solid));
            }
        }

        /// <summary>
        /// Group Box 4 with the same fill colour at alpha 128, so the fill is half transparent.
        /// </summary>
        private class VividGroupbox5 : VividGroupbox4
        {
            public VividGroupbox5(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Group Box 5", id)
            {
                GroupboxProps.BgColor = Color.FromArgb(128, 134, 170, 220);
            }
        }

        /// <summary>
        /// Holds a registered slot but paints neither shape nor text; GetRect and DrawPreview come
        /// from ThemedGroupbox.
        /// </summary>
        private class HiddenGroupbox : ThemedGroupbox
        {
            public HiddenGroupbox(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Hidden Group Box", id)
            {

            }

            public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            { }

            public override void DrawText(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text)
            { }
        }
    }
}
