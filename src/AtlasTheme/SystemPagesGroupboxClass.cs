/*
 * Draws group boxes in three looks and registers them with the theme under system sub-class ids 0,
 * 1 and 2, which match GroupboxSubClassId. The titled look paints a rounded body, an outer shadow
 * and then a gradient title bar across the top. Its GetRect reserves room for that bar so child
 * content starts below it. The headless look only adjusts colours and border and reports itself as
 * headless. The hidden look overrides Draw and DrawText with empty bodies, so nothing is painted
 * for it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesGroupboxClass : ThemeGroupboxClass
	{
		internal enum GroupboxSubClassId
		{
			Titled = 0,
			Hidden = 1,
			Headless = 2,
		}

		public SystemPagesGroupboxClass( Theme theme ) : base( theme, null )
		{
			// The third ThemeSubClassId argument of each sub-class (0, 1, 2) equals its
			// GroupboxSubClassId value.
			AddSubClass( new SystemPagesGroupboxTitled( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 0 ) ) );
			AddSubClass( new SystemPagesGroupboxHidden( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 1 ) ) );
			AddSubClass( new SystemPagesGroupboxHeadless( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, 2 ) ) );
		}

		private class SystemPagesGroupboxTitled : ThemedGroupbox
		{
			/// <summary>
			/// Inset around the title bar, in pixels; also the corner radius for the body and the
			/// outer shadow.
			/// </summary>
			private const int _margin = 5;
			private ThemeProp _titleProp;
			private int _groupboxRadius = 5;

			public SystemPagesGroupboxTitled( ThemeClass themeClass, ThemeSubClassId id ) : base( themeClass, "Titled Group Box", id )
			{
				_prop = new ThemeProp( _theme, null );
				_prop.BgColor = new ThemeColorRef( null, 0, 0 );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( null, 0, 4 );
				_prop.BorderWidth = 1;
				_prop.Shape = ShapeType.RoundedRect1;

				_titleProp = new ThemeProp( _theme, null );
				_titleProp.BgColor = (ThemeColorRef) Color.FromArgb( 255, 96, 96, 96 );
				_titleProp.BgGradient = ThemeGradient.Down;
				_titleProp.BgGradientColor = (ThemeColorRef) Color.FromArgb( 255, 64, 64, 64 );
				_titleProp.BorderColor = (ThemeColorRef) Color.FromArgb( 255, 64, 64, 64 );
				_titleProp.BorderWidth = 1;
				_titleProp.Shape = ShapeType.Rectangle;

				_titleProp.FontSize = 14;
				_titleProp.FontColor = (ThemeColorRef) Color.White;
				_titleProp.FontBgColor = (ThemeColorRef) Color.Transparent;
				_titleProp.FontStyle = new ThemeEnumRef<FontStyle>( null, FontStyle.Regular);
			}

			/// <summary>
			/// Shared by Draw and DrawPreview, which pass real or fixed sizes. The title bar is
			/// txtSize * 5 / 2 tall: 35 px for the 14-point default, 12 px for the preview's 5. The
			/// body starts borderWidth above the bar's bottom edge, so the two borders share one
			/// line. Steps run in order: body, then shadow over the whole rect, then the title bar
			/// last so it sits on top.
			/// </summary>
			private void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, int txtSize, int borderWidth, int borderRadius )
			{
				int titleHeight = txtSize * 5 / 2;

				Rectangle topRect = rect;
				topRect.Height = titleHeight;
				Rectangle bottomRect = rect;
				// For example, with titleHeight 35 and border 1, the body starts 34 px down and
				// loses 34 px of height.
				bottomRect.Y += titleHeight - borderWidth;
				bottomRect.Height -= titleHeight - borderWidth;

				GraphicsPath bottomShape = ThemeHelper.RoundRect( bottomRect, ThemeHelper.RoundRectLocation.Bottom, borderRadius, borderWidth );

				ThemeHelper.DrawThemeShape( dc, bottomShape, _prop, props, state );

				// The shadow always uses _groupboxRadius, not the borderRadius argument, so the
				// preview's radius 2 does not change it.
				SystemPagesThemeHelper.DrawOuterShadow( dc, rect, _groupboxRadius );

				// The top
				GraphicsPath topShape = ThemeHelper.RoundRect( topRect, ThemeHelper.RoundRectLocation.Top, borderRadius, borderWidth );
				ThemeHelper.DrawThemeShape( dc, topShape, _titleProp, props, state );
			}
			
			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				int txtSize = _titleProp.GetFontSize( props );
				int borderWidth = _prop.GetBorderWidth( props );
				int borderRadius = _groupboxRadius;
				Draw( dc, rect, props, state, txtSize, borderWidth, borderRadius ); 
			}

			public override void DrawPreview( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state)
			{
				// Fixed small sizes: font 5, border 1, radius 2, so the preview does not depend on
				// the real font size.
				Draw( dc, rect, props, state, 5, 1, 2 ); 
			}

			public override void DrawText( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text )
			{
				int txtSize = _titleProp.GetFontSize( props );
				int borderRadius = _groupboxRadius;

				// Keeps the text clear of the rounded corners and centres it vertically in the
				// bar. With the 14-point default, the rect is inset 5 px on each side, moved down
				// 3 px and made 7 px shorter.
				rect.X += borderRadius;
				rect.Width -= borderRadius * 2;
				rect.Y += txtSize / 4;
				rect.Height -= txtSize / 2;

				StringFormat format = new StringFormat();
				// Keeps the title on one line and ends it with an ellipsis when it is too long.
				format.Trimming = StringTrimming.EllipsisCharacter;
				format.FormatFlags = StringFormatFlags.NoWrap;

				ThemeHelper.DrawThemeText( dc, text, rect, _titleProp, props, state, format );
			}

			public override Rectangle GetRect( ThemeRect rectType, Rectangle rect, ThemeProp props )
			{
				switch( rectType )
				{
					case ThemeRect.Client:
					{
						// The shadow margin is removed first, so the insets below are measured
						// from the visible frame.
						SystemPagesThemeHelper.AdjustForOuterShadow( ref rect );

						int titleHeight = _titleProp.GetFontSize( props ) * 5 / 2;
						int border = _titleProp.GetBorderWidth( props );

						// Uses the larger of half the radius and the title border: max(2, 1) = 2
						// with the defaults. InsetRect's fourth argument is titleHeight + 2, for
						// example 35 + 2 = 37, which keeps content out of the bar.
						int innerMargin = Math.Max( _groupboxRadius / 2, border );
						return ThemeHelper.InsetRect( rect, innerMargin, innerMargin, titleHeight + 2, innerMargin );
					}
				}

				// Any other rect type is returned unchanged.
				return rect;
			}
		}


		private class SystemPagesGroupboxHeadless : ThemedGroupbox
		{
			public SystemPagesGroupboxHeadless( ThemeClass themeClass, ThemeSubClassId id ) : base( themeClass, "Headless Group Box", id )
			{
				// Starts from the base sub-class's property set and makes the fill transparent
				// with a 2 px grey border.
				_prop.BgColor = new ThemeColorRef( Color.Transparent, 0 , 0 );
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 102, 102, 102 ) );
				_prop.BorderWidth = 2;
			}

			protected override bool IsHeadless
			{
				get { return true; }
			}		
		}

		private class SystemPagesGroupboxHidden : ThemedGroupbox
		{
			public SystemPagesGroupboxHidden( ThemeClass themeClass, ThemeSubClassId id ) : base( themeClass, "Hidden Group Box", id )
			{
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
			}

			public override void DrawText( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state, string text )
			{
			}
		}
	}
}
