/*
 * Registers two tab control styles that share one drawing class and differ only in their
 * background colour, taken from the theme's Background2 or Background1 entry. The shared class
 * replaces the background, body and three tab parts, pushes the background colour into each of
 * them, and styles tabs from the CompassTheme's tab properties. A selected tab is filled with that
 * background colour, so it matches the page behind it. Two public override fields let DrawPreview
 * shrink border width and radius for the duration of one preview paint.
 */
using System;
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class CompassTabControlClass : ThemeTabControlClass
	{
		#region Construction

		/// <summary>
		/// CompassTabControlClass constructor
		/// </summary>
		///
		public CompassTabControlClass( Theme theme )
			: base( theme, null )
		{
			// Id (System, 0, 0) is the default style and (System, 0, 1) the page-background style.
			AddSubClass( new DfltTabControl( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 0 ) ) );
            AddSubClass(new PageBgTabControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 1)));
		}

		#endregion

		#region BaseTabControl Class Definition

		/// <summary>
		/// The constructor's casts rely on _parts already holding the part types this class's
		/// CreatePart returns.
		/// </summary>
		private class BaseTabControl : ThemedTabControl
		{
            public BaseTabControl(ThemeClass themeClass, ThemeSubClassId id, string name, Color bgColor)
                : base(themeClass, name, id)
			{
                _bgColor = bgColor;
                // The subclass's own properties are the theme's selected-tab properties.
                _prop = ((CompassTheme)_theme).TabSelectProps;

				((BackgroundPart)_parts[(int)Part.Background]).BgColor = bgColor;
				((MiddlePart)_parts[(int)Part.TabLeft]).BgColor = bgColor;
				((MiddlePart)_parts[(int)Part.TabRight]).BgColor = bgColor;
				((MiddlePart)_parts[(int)Part.TabMiddle]).BgColor = bgColor;
				((BodyPart)_parts[(int)Part.Body]).BgColor = bgColor;
			}

            /// <summary>
            /// A value of -1 means MiddlePart uses the theme's tab radius or border width; any
            /// value of 0 or more replaces it. Only DrawPreview sets these, and it restores both to
            /// -1 at the end.
            /// </summary>
            public int OverrideBorderRadius = -1;
            public int OverrideBorderWidth = -1;
            private Color _bgColor = Color.Transparent;

            /// <summary>
            /// Draws _parts[0] below the top quarter and three tabs from _parts[3] across that
            /// quarter, each a third of the height wide, with the first shown as SelectHot. For a
            /// height of 30, heightDiv4 is 7 and heightDiv3 is 10, so tabs sit at x, x+10 and x+20,
            /// each 10 by 7, and the lower part starts at y+7 with height 23.
            /// </summary>
            public override void DrawPreview( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
            {
                int heightDiv4 = rect.Height / 4;
                int heightDiv3 = rect.Height / 3;

                OverrideBorderWidth = 1;
                OverrideBorderRadius = 2;

                _parts[0].Draw(dc, new Rectangle(rect.X, rect.Y + heightDiv4, rect.Width, rect.Height - heightDiv4));
                
                _parts[3].Draw(dc, new Rectangle(rect.X, (rect.Y), heightDiv3, heightDiv4), ControlState.SelectHot);
                _parts[3].Draw(dc, new Rectangle(rect.X + heightDiv3, (rect.Y), heightDiv3, heightDiv4));
                _parts[3].Draw(dc, new Rectangle(rect.X + heightDiv3 * 2, (rect.Y), heightDiv3, heightDiv4));

                OverrideBorderWidth = -1;
                OverrideBorderRadius = -1;
            }

			public override Rectangle GetRect( ThemeRect rectType, Rectangle rect, ThemeProp props )
			{
                // Only the client rectangle is inset, by the larger of half the tab radius and the
                // tab border width; e.g. radius 6 and width 1 give 3, applied on three sides with
                // a fixed 3 in the remaining position of InsetRect. Every other rectangle type is
                // returned unchanged.
                if (rectType == ThemeRect.Client)
				{
                    int tabRadius = ((CompassTheme)_theme).TabRadius;
					int borderWidthInRects = (int) ((CompassTheme) _theme).TabProps.BorderWidth;
                    int leftRightInset = Math.Max(tabRadius / 2, borderWidthInRects);

                    return ThemeHelper.InsetRect(rect, leftRightInset, leftRightInset, 3, leftRightInset);
				}

				return rect;
			}

			protected override ThemePart CreatePart( Part part )
			{
				switch( part )
				{
					case Part.Background:
						return new BackgroundPart( this );
					case Part.TabLeft:
						return new MiddlePart( this );
					case Part.TabRight:
						return new MiddlePart( this );
					case Part.TabMiddle:
						return new MiddlePart( this );
					case Part.Body:
						return new BodyPart( this );
					default:
						return base.CreatePart( part );
				}
			}

			/// <summary>
			/// Tabs start 10 from the first edge with 8 between them, and the active tab overlaps
			/// the body by 1; every other metric is 0.
			/// </summary>
			public override int GetTabMetric(TabMetrics metric)
			{
				switch (metric)
				{
					case TabMetrics.ActiveTabHeightDiff: return 0;
					case TabMetrics.ActiveTabBodyOverlap: return 1;
					case TabMetrics.FirstTabInset: return 10;
					case TabMetrics.TabSpacing: return 8;
					default: return 0;
				}
			}

			private class BackgroundPart : TabControlBackgroundPart
			{
				public Color BgColor;

				public BackgroundPart( ThemeSubClass subClass )
					: base( subClass )
				{}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					// Cloned on every draw so that setting the colour changes only this copy and
					// not the theme's shared background properties.
					ThemeProp prop = (ThemeProp) ((CompassTheme)_theme).TabBackgroundProps.Clone();
					prop.BgColor = BgColor;
					ThemeHelper.DrawThemeShape(dc, rect, prop, props, state);
				}
			}

            private class BodyPart : TabControlBodyPart
            {
                public Color BgColor;
                public BodyPart(BaseTabControl subClass)
                    : base(subClass)
                { }

                /// <summary>
                /// The body paints nothing, so only the background part fills the page area.
                /// </summary>
                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    // Do nothing...
                }
            }
            private class MiddlePart : TabControlTabMiddlePart
            {
                public Color BgColor;
                public MiddlePart(BaseTabControl subClass)
                    : base(subClass)
                { }
                public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
                {
                    ThemeProp prop = null;
                    // Selected and SelectHot tabs use the selected-tab properties with this
                    // style's background colour; every other state uses the plain tab properties
                    // and their own fill.
                    if (state == ControlState.Selected || state == ControlState.SelectHot)
                    {
                        prop = (ThemeProp)((CompassTheme)_theme).TabSelectProps.Clone();
                        prop.BgColor = BgColor;
                    }
                    else
                        prop = (ThemeProp)((CompassTheme)_theme).TabProps.Clone();

                    // The override values from the owning subclass apply whenever they are 0 or
                    // more, which is only during DrawPreview.
                    int width = (((BaseTabControl)_subClass).OverrideBorderWidth >= 0 ? ((BaseTabControl)_subClass).OverrideBorderWidth : (int)prop.BorderWidth);
                    int radius = (((BaseTabControl)_subClass).OverrideBorderRadius >= 0 ? ((BaseTabControl)_subClass).OverrideBorderRadius : ((CompassTheme)_theme).TabRadius);

                    Brush bgBrush = ThemeHelper.CreateBrush(rect, (ThemeGradient)prop.BgGradient, ThemeHelper.StateColor((Color)prop.BgColor, state),
                        (Color)prop.BgGradientColor);
                    // Only the top corners are rounded, and both fill and border colours pass
                    // through StateColor for the current state.
                    ThemeHelper.DrawShape(dc.Graphics, rect, ThemeHelper.RoundRectLocation.Top, radius, bgBrush,
                        ThemeHelper.CreatePen(ThemeHelper.StateColor((Color)prop.BorderColor, state), width, (ThemeLineStyle)prop.BorderStyle));
                }
            }
		}
		#endregion

		#region DfltTabControl Class Definition

		/// <summary>
		/// Background colour is entry Background2 of the theme's colour table.
		/// </summary>
		private class DfltTabControl : BaseTabControl
		{
            public DfltTabControl(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, id, "Default Tab Control", themeClass.Theme.Colors[(int)AtlasThemeColor.Background2].Color)
			{
			}
		}
        #endregion

        #region PageBgTabControl Class Definition

        /// <summary>
        /// Same as the default style except that its background colour is the theme's Background1
        /// entry.
        /// </summary>
        private class PageBgTabControl : BaseTabControl
        {
            public PageBgTabControl(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, id, "Page Background Tab Control", themeClass.Theme.Colors[(int)AtlasThemeColor.Background1].Color)
            {
            }
        }
        #endregion
	}
}
