/*
 * Provides the flat theme's tab control styles: two registered subclasses built on BaseTabControl
 * that share one background color and differ only in whether the background area uses highlight
 * properties. BaseTabControl supplies its own part objects through CreatePart, then its
 * constructor pushes the color and highlight flag into them. Tabs are painted by MiddlePart, which
 * reads border width and radius from the owner's override fields; DrawPreview sets those fields
 * before drawing and resets them afterwards, so ordinary drawing uses theme values.
 */
using System;
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	/// <summary>
	/// Class representing the Default TabControl.
	/// </summary>
	public class FlatTabControlClass : ThemeTabControlClass
	{
		#region constructors
		public FlatTabControlClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new DfltTabControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
			AddSubClass(new PageBgTabControl(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 1)));
		}
		#endregion

		#region overridden classes
		private class BaseTabControl : ThemedTabControl
		{
			private bool _bHighlightBg;
			/// <summary>
			/// -1 means not overridden; MiddlePart falls back to theme values for any negative
			/// value.
			/// </summary>
			public int OverrideBorderRadius = -1;
			public int OverrideBorderWidth = -1;
			private Color _bgColor = Color.Transparent;

			public BaseTabControl(ThemeClass themeClass, ThemeSubClassId id, string name, Color bgColor, bool bHighlightBg) :
				base(themeClass, name, id)
			{
				_bgColor = bgColor;
				_bHighlightBg = bHighlightBg;

				// The casts below rely on _parts already holding, from CreatePart, the background
				// at index 0, tab parts at 1 to 3 and the body at 4; any other type there makes
				// the cast null and the assignment throws NullReferenceException.
				_prop = ((FlatTheme)_theme).TabSelectProps;

				(_parts[0] as BackgroundPart).BgColor = bgColor;
				(_parts[0] as BackgroundPart).HightlightBg = bHighlightBg;
				(_parts[1] as MiddlePart).BgColor = bgColor;
				(_parts[2] as MiddlePart).BgColor = bgColor;
				(_parts[3] as MiddlePart).BgColor = bgColor;
				(_parts[4] as BodyPart).BgColor = bgColor;
			}

			public override void DrawPreview(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				OverrideBorderWidth = 1;
				OverrideBorderRadius = 2;
				// Both sizes come from the height: a 60-pixel preview gives tabs 15 tall and 20
				// wide, with the background filling the lower 45.
				int tabHeight = rect.Height / 4;
				int tabWidth = rect.Height / 3;
				_parts[0].Draw(dc, new Rectangle(rect.X, rect.Y + tabHeight, rect.Width, rect.Height - tabHeight));
				// The first tab is drawn Active so it shows the selected style and background
				// color.
				_parts[3].Draw(dc, new Rectangle(rect.X, rect.Y, tabWidth, tabHeight), ControlState.Active);
				_parts[3].Draw(dc, new Rectangle(rect.X + tabWidth, rect.Y, tabWidth, tabHeight));
				_parts[3].Draw(dc, new Rectangle(rect.X + 2 * tabWidth, rect.Y, tabWidth, tabHeight));
				// Resetting to -1 returns real tab drawing to the theme's width and radius.
				OverrideBorderWidth = -1;
				OverrideBorderRadius = -1;
			}


			public override Rectangle GetRect(ThemeRect rectType, Rectangle rect, ThemeProp props)
			{
				if (rectType == ThemeRect.Client)
				{
					int borderRadius = ((FlatTheme)_theme).TabRadius;
					int borderWidth = (int)((FlatTheme)_theme).TabProps.BorderWidth;
					int inset = Math.Max(borderRadius / 2, borderWidth);

					// Sides and bottom are inset by the larger of half the tab radius and the tab
					// border width; the top only by 2.
					return ThemeHelper.InsetRect(rect, inset, inset, 2, inset);
				}
				else
					return rect;
			}

			/// <summary>
			/// Left, right and middle tabs all share MiddlePart, so every tab is drawn alike;
			/// unknown parts go to the base.
			/// </summary>
			protected override ThemePart CreatePart(ThemedTabControl.Part part)
			{
				switch (part)
				{
					case ThemedTabControl.Part.Background:
						return new BackgroundPart(this);
					case ThemedTabControl.Part.TabLeft:
						return new MiddlePart(this);
					case ThemedTabControl.Part.TabRight:
						return new MiddlePart(this);
					case ThemedTabControl.Part.TabMiddle:
						return new MiddlePart(this);
					case ThemedTabControl.Part.Body:
						return new BodyPart(this);
					default:
						return base.CreatePart(part);
				}
			}

			/// <summary>
			/// Active tabs are neither taller than others nor overlap the body, the first tab is
			/// not inset, and tabs sit 1 pixel apart.
			/// </summary>
			public override int GetTabMetric(ThemedTabControl.TabMetrics metric)
			{
				switch (metric)
				{
					case ThemedTabControl.TabMetrics.ActiveTabHeightDiff:
						return 0;
					case ThemedTabControl.TabMetrics.ActiveTabBodyOverlap:
						return 0;
					case ThemedTabControl.TabMetrics.FirstTabInset:
						return 0;
					case ThemedTabControl.TabMetrics.TabSpacing:
						return 1;
					default:
						return 0;
				}
			}

			private class BackgroundPart : TabControlBackgroundPart
			{
				public Color BgColor;
				public bool HightlightBg;

				public BackgroundPart(ThemeSubClass subClass) : base(subClass)
				{
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					// Draw a Gradient or a solid-color filled rectangle

						ThemeProp prop;
						// Highlighting picks TabBackgroundProps, otherwise TabNoBackgroundProps.
						if (HightlightBg)
							prop = (ThemeProp)((FlatTheme)_theme).TabBackgroundProps.Clone();
						else
							prop = (ThemeProp)((FlatTheme)_theme).TabNoBackgroundProps.Clone();

					ThemeHelper.DrawThemeShape(dc, rect, prop, props, state);

					// Draw a black line along the top
					Point pt1 = new Point(rect.X, rect.Y + 1);
					Point pt2 = new Point(rect.X + rect.Width, rect.Y + 1);
					// A 2-pixel pen centred on Y + 1 covers the top two rows across the full
					// width.
					dc.Graphics.DrawLine(new Pen(Color.Black, 2), pt1, pt2);
				}
			}

			private class BodyPart : TabControlBodyPart
			{
				public Color BgColor;

				public BodyPart(BaseTabControl subClass) : base(subClass)
				{
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					// Do NOT draw anything. The tabs themselves will provide a background.
				}
			}

			private class MiddlePart : TabControlTabMiddlePart
			{
				public Color BgColor;
				public MiddlePart(BaseTabControl subClass) : base(subClass)
				{
				}

				public override void Draw(AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
				{
					ThemeProp prop = null;
					// Only exactly Active or Active plus Focused count as selected; any other flag
					// mix falls to TabProps.
					if (state == ControlState.Active || state == (ControlState.Active | ControlState.Focused))
					{
						prop = (ThemeProp)((FlatTheme)_theme).TabSelectProps.Clone();
						prop.BgColor = BgColor;
					}
					else
						prop = (ThemeProp)((FlatTheme)_theme).TabProps.Clone();

					BaseTabControl owner = (BaseTabControl)_subClass;
					// e.g. during a preview the width is 1 and radius 2 whatever the theme says.
					int borderWidth = owner.OverrideBorderWidth >= 0 ? owner.OverrideBorderWidth : (int)prop.BorderWidth;
					int borderRadius = owner.OverrideBorderRadius >= 0 ? owner.OverrideBorderRadius : ((FlatTheme)_theme).TabRadius;

					Brush brush = ThemeHelper.CreateBrush(rect, prop.BgGradient,
						ThemeHelper.StateColor(prop.BgColor, state), prop.BgGradientColor);
					// Only the top corners are rounded, so tabs sit square on the area below.
					ThemeHelper.DrawShape(dc.Graphics, rect,
						ThemeHelper.RoundRectLocation.Top, borderRadius,
						brush, ThemeHelper.CreatePen(ThemeHelper.StateColor(prop.BorderColor, state), borderWidth, prop.BorderStyle));
				}
			}
		}
		#endregion


		#region subclasses
		private class DfltTabControl : BaseTabControl
		{
			/// <summary>
			/// Background highlighting on.
			/// </summary>
			public DfltTabControl(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, id, "Default Tab Control",
				Color.FromArgb(255, 255, 204), true)
			{
			}
		}
		#endregion

		#region subclasses
		private class PageBgTabControl : BaseTabControl
		{
			/// <summary>
			/// Same color as the default style but without highlighting, so the background uses
			/// TabNoBackgroundProps.
			/// </summary>
			public PageBgTabControl(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, id, "Page Background Tab Control",
				Color.FromArgb(255, 255, 204), false)
			{
			}
		}
		#endregion
	}
}
