/*
 * Paints tab controls for the theme through one system subclass. CreatePart maps the background,
 * tab and body parts to nested part classes. The background and tab parts read the subclass's
 * override fields, which DrawPreview fills with small fixed values while it draws a sample and
 * then sets back to -1. Outside a preview, they take border width and radius from the theme. The
 * body part draws nothing, and tabs switch to the selected props when pressed or hot-selected.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
    using PelteMex.Themes;

    public class BmsDfltTabControlClass : ThemeTabControlClass
    {
        public BmsDfltTabControlClass(Theme theme)
            : base(theme, null)
        {
            AddSubClass(new DfltTabControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

        private class DfltTabControl : ThemedTabControl
        {
            /// <summary>
            /// A value of -1 means use the theme's value; any value of 0 or more replaces the
            /// border radius or width in the background and tab parts.
            /// </summary>
            public int OverrideBorderRadius = -1;
            /// <summary>
            /// Both fields are shared state on the subclass instance, read by the parts through
            /// their _subClass reference.
            /// </summary>
            public int OverrideBorderWidth = -1;

            public DfltTabControl(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Tab Control", id)
            {
                _prop = ((BmsDfltTheme)_theme).TabSelectProps;
            }

            public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                // With a 120 px high preview, tabs are 30 high and 40 wide, placed at X, X + 40
                // and X + 80, and the background starts 30 px down; tab width follows height, not
                // width.
                int tabHeight = rect.Height / 4;
                int tabLen = rect.Height / 3;
                OverrideBorderWidth = 1;
                OverrideBorderRadius = 2;

                _parts[(int)Part.Background].Draw(dc, new Rectangle(rect.X, rect.Y + tabHeight, rect.Width, rect.Height - tabHeight), null, ControlState.Normal);
                // The first tab is drawn in the Down state so MiddlePart paints it with the
                // selected props.
                _parts[(int)Part.TabMiddle].Draw(dc, new Rectangle(rect.X, rect.Y, tabLen, tabHeight), null, ControlState.Down);
                _parts[(int)Part.TabMiddle].Draw(dc, new Rectangle(rect.X + tabLen, rect.Y, tabLen, tabHeight), null, ControlState.Normal);
                _parts[(int)Part.TabMiddle].Draw(dc, new Rectangle(rect.X + tabLen * 2, rect.Y, tabLen, tabHeight), null, ControlState.Normal);

                // These must go back to -1, or later real drawing would keep the preview's 1 px
                // border and 2 px radius.
                OverrideBorderWidth = -1;
                OverrideBorderRadius = -1;
            }

            public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
            {
                switch (rectType)
                {
                    // With a tab radius of 6 and a border width of 1, the inset is max(3, 1) = 3
                    // on three sides, and 3 is passed in the third position; the cast drops any
                    // fractional border width.
                    case ThemeRect.Client:
                        // The radius of the corners
                        int radius = ((BmsDfltTheme)_theme).TabRadius;
                        // The width of the border
                        int borderWidth = (int)((BmsDfltTheme)_theme).TabProps.BorderWidth;
                        // The bigger number of the two
                        int inset = Math.Max(radius / 2, borderWidth);
                        // Returning a rectangle this much smaller than the original
                        return ThemeHelper.InsetRect(rect, inset, inset, 3, inset);
                    default:
                        return rect;
                }
            }

            /// <summary>
            /// Left, right and middle tabs all share the MiddlePart drawing, and other parts fall
            /// through to the base class.
            /// </summary>
            protected override ThemePart CreatePart(Part part)
            {
                switch (part)
                {
                    case Part.Background:
                        return new BackgroundPart(this);
                    case Part.TabLeft:
                    case Part.TabRight:
                    case Part.TabMiddle:
                        return new MiddlePart(this);
                    case Part.Body:
                        return new BodyPart(this);
                    default:
                        return base.CreatePart(part);
                }
            }

            private class BackgroundPart : TabControlBackgroundPart
            {
                public BackgroundPart(ThemeSubClass subClass)
                    : base(subClass)
                { }

                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    // Styling always comes from the theme's TabBackgroundProps, not from the props
                    // argument, and the fill colour is adjusted for the state.
                    ThemeProp bodyProps = ((BmsDfltTheme)_theme).TabBackgroundProps;
                    Brush bodyBrush = ThemeHelper.CreateBrush(rect, bodyProps.BgGradient, ThemeHelper.StateColor(bodyProps.BgColor, state), bodyProps.BgGradientColor);

                    // For example, an override of 1 is used even when the theme's width is 3, but
                    // -1 falls back to the theme's value.
                    int borderWidth = ((DfltTabControl)_subClass).OverrideBorderWidth >= 0 ? ((DfltTabControl)_subClass).OverrideBorderWidth : (int)bodyProps.BorderWidth;
                    int radius = ((DfltTabControl)_subClass).OverrideBorderRadius >= 0 ? ((DfltTabControl)_subClass).OverrideBorderRadius : ((BmsDfltTheme)_theme).TabRadius;

                    // Only the bottom corners are rounded, and the border pen is always solid.
                    ThemeHelper.DrawShape(dc.Graphics, rect, ThemeHelper.RoundRectLocation.Bottom, radius, bodyBrush,
                        ThemeHelper.CreatePen(ThemeHelper.StateColor(bodyProps.BorderColor, state), borderWidth, ThemeLineStyle.Solid));
                }
            }

            private class BodyPart : TabControlBodyPart
            {
                public BodyPart(DfltTabControl subClass)
                    : base(subClass)
                { }

                /// <summary>
                /// The tab body paints nothing; the background part provides the visible frame.
                /// </summary>
                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    // don't draw
                }
            }

            private class MiddlePart : TabControlTabMiddlePart
            {
                public MiddlePart(DfltTabControl subClass)
                    : base(subClass)
                { }

                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    ThemeProp tabProps;
                    //draw select
                    if (state == ControlState.Down || state == ControlState.SelectHot)
                    {
                        tabProps = ((BmsDfltTheme)_theme).TabSelectProps;
                    }
                    else
                    {
                        tabProps = ((BmsDfltTheme)_theme).TabProps;
                    }

                    int borderWidth = ((DfltTabControl)_subClass).OverrideBorderWidth >= 0 ? ((DfltTabControl)_subClass).OverrideBorderWidth : (int)tabProps.BorderWidth;
                    int radius = ((DfltTabControl)_subClass).OverrideBorderRadius >= 0 ? ((DfltTabControl)_subClass).OverrideBorderRadius : ((BmsDfltTheme)_theme).TabRadius;

                    ThemeHelper.RoundRect(rect, ThemeHelper.RoundRectLocation.Bottom, radius, borderWidth);
                    Brush bodyBrush = ThemeHelper.CreateBrush(rect, tabProps.BgGradient, ThemeHelper.StateColor(tabProps.BgColor, state), tabProps.BgGradientColor);
                    // Tabs round their top corners, the opposite of the background, and use the
                    // border style from the props, not a fixed solid line.
                    ThemeHelper.DrawShape(dc.Graphics, rect, ThemeHelper.RoundRectLocation.Top, radius, bodyBrush,
                        ThemeHelper.CreatePen(ThemeHelper.StateColor(tabProps.BorderColor, state), borderWidth, tabProps.BorderStyle));
                }
            }
        }
    }
}
