/*
 * Defines the button styles for system pages and registers them with the theme. The constructor
 * creates one subclass for each ButtonSubClassId value, and each subclass's id is built from the
 * System group and that value's integer. Most styles derive from BaseButton: it sets neutral
 * defaults and uses a toolbar flag to choose the shape, and each colour subclass then overwrites
 * the colours. Toolbar buttons hold separate property sets for the normal, hover and pressed
 * states and pick one on every draw. The overview button shrinks its client area for a bottom
 * shadow and draws that shadow after its shape.
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesButtonClass : ThemeButtonClass
	{
		#region Class Ids

		/// <summary>
		/// Each value is cast to int to form a subclass id, so the declaration order fixes the
		/// numbers. For example, Overview is 8 and ToolbarDark is 14. Inserting or reordering a
		/// member shifts the id of every member after it.
		/// </summary>
		internal enum ButtonSubClassId
		{
			Plain,
			Primary,
			Positive,
			Negative,
			PlainToolbar,
			PrimaryToolbar,
			PositiveToolbar,
			NegativeToolbar,
			Overview,
			Optional,
			OptionalToolbar,
			ToolbarContainerMain,
			ToolbarContainerEdit,
			Toolbar,
			ToolbarDark,
		}

		#endregion

		/// <summary>
		/// Makes fifteen AddSubClass calls, one for each enum member. Several style classes are
		/// built twice with different toolbar flags, so a pair shares its colours and differs only
		/// in border width and shape.
		/// </summary>
		public SystemPagesButtonClass( Theme theme ) : base( theme, null )
		{
			AddSubClass( new ButtonPlain( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Plain ), false ) );
			AddSubClass( new ButtonPrimary( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Primary ), false ) );
			AddSubClass( new ButtonPositive( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Positive ), false ) );
			AddSubClass( new ButtonNegative( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Negative ), false ) );
			// These four repeat the classes above with toolbar set to true, giving flat,
			// borderless variants of the same colour schemes.
			AddSubClass( new ButtonPlain( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.PlainToolbar ), true ) );
			AddSubClass( new ButtonPrimary( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.PrimaryToolbar ), true ) );
			AddSubClass( new ButtonPositive( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.PositiveToolbar ), true ) );
			AddSubClass( new ButtonNegative( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.NegativeToolbar ), true ) );
			AddSubClass( new ButtonOverview( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Overview ) ) );
			AddSubClass( new ButtonOptional( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Optional ), false ) );
			AddSubClass( new ButtonOptional( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.OptionalToolbar ), true ) );
			AddSubClass( new ButtonToolbarContainerMain( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.ToolbarContainerMain ) ) );
			AddSubClass( new ButtonToolbarContainerEdit( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.ToolbarContainerEdit ) ) );
			AddSubClass( new ButtonToolbar( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.Toolbar ) ) );
			AddSubClass( new ButtonToolbarDark( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) ButtonSubClassId.ToolbarDark ) ) );
		}

		#region Subclasses

		#region BaseButton

		/// <summary>
		/// BaseButton gives fallback colours and the toolbar-dependent geometry. Derived
		/// constructors run after this one and replace the colours, but none of them touch
		/// BorderWidth or Shape, so the toolbar flag alone decides those.
		/// </summary>
		private class BaseButton : ThemedButton
		{
			#region Public Methods

			public BaseButton( ThemeClass themeClass, string name, ThemeSubClassId id, bool toolbar ) : base( themeClass, name, id )
			{
				_prop.FontColor = new ThemeColorRef( Color.Black );
				_prop.BgColor = new ThemeColorRef( Color.White );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( Color.Gray );

				// With toolbar true the button gets a plain rectangle and no border. Otherwise it
				// gets a 1-pixel border and the RoundedRect1 shape.
				if ( toolbar )
				{
					_prop.BorderWidth = 0;
					_prop.Shape = ShapeType.Rectangle;
				}
				else
				{
					_prop.BorderWidth = 1;
					_prop.Shape = ShapeType.RoundedRect1;
				}
			}

			/// <summary>
			/// Hands this subclass's own _prop to the shared helper together with the caller's
			/// props and state. All colour styles that derive from BaseButton draw through this one
			/// path.
			/// </summary>
			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
			}
			#endregion
		}
		#endregion

		#region ButtonPlain

		private class ButtonPlain : BaseButton
		{
			#region Public Methods

			public ButtonPlain( ThemeClass themeClass, ThemeSubClassId id, bool toolbar ) :
				base( themeClass, "Default Button", id, toolbar )
			{
				_prop.FontColor = new ThemeColorRef( Color.FromArgb( 255, 45, 45, 45 ), 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 253, 253, 253 ) );
				_prop.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 231, 231, 231 ) );
				// The Down gradient pairs BgColor with BgGradientColor, here from 253 grey to 231
				// grey. The darker border of 128 outlines that fill.
				_prop.BgGradient = ThemeGradient.Down;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 128, 128, 128 ) );
			}
			#endregion
		}
		#endregion

		#region ButtonPrimary

		private class ButtonPrimary : BaseButton
		{
			#region Public Methods

			public ButtonPrimary( ThemeClass themeClass, ThemeSubClassId id, bool toolbar) :
				base( themeClass, "Primary Button", id, toolbar )
			{
				_prop.FontColor = new ThemeColorRef( Color.White, 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 0, 128, 207 ) );
				// The border uses the same colour as the gradient's darker end. The positive,
				// negative and optional styles below repeat this pattern.
				_prop.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 0, 63, 207 ) );
				_prop.BgGradient = ThemeGradient.Down;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 0, 63, 207 ) );
			}
			#endregion
		}
		#endregion

		#region ButtonPositive

		private class ButtonPositive : BaseButton
		{
			#region Public Methods

			public ButtonPositive( ThemeClass themeClass, ThemeSubClassId id, bool toolbar) :
				base( themeClass, "Positive Button", id, toolbar )
			{
				_prop.FontColor = new ThemeColorRef( Color.White, 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 93, 194, 92 ) );
				_prop.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 78, 165, 77 ) );
				_prop.BgGradient = ThemeGradient.Down;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 78, 165, 77 ) );
			}
			#endregion
		}
		#endregion

		#region ButtonNegative

		private class ButtonNegative : BaseButton
		{
			#region Public Methods

			public ButtonNegative( ThemeClass themeClass, ThemeSubClassId id, bool toolbar) :
				base( themeClass, "Negative Button", id, toolbar )
			{
				_prop.FontColor = new ThemeColorRef( Color.White, 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 236, 91, 83 ) );
				_prop.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 192, 54, 43 ) );
				_prop.BgGradient = ThemeGradient.Down;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 192, 54, 43 ) );
			}
			#endregion
		}
		#endregion

		#region ButtonOverview

		/// <summary>
		/// Derives from ThemedButton directly rather than BaseButton, so it takes no toolbar flag
		/// and always uses RoundedRect2 with a 1-pixel border.
		/// </summary>
		private class ButtonOverview : ThemedButton
		{
			#region Public Methods

			public ButtonOverview( ThemeClass themeClass, ThemeSubClassId id ) : 
				base( themeClass, "Overview Button", id)
			{
				_prop.FontColor = new ThemeColorRef( Color.FromArgb( 255, 45, 45, 45 ), 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 241, 241, 241 ) );
				_prop.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 236, 236, 236 ) );
				_prop.BgGradient = ThemeGradient.Down;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 204, 204, 204 ) );
				_prop.BorderWidth = 1;
				_prop.Shape = ShapeType.RoundedRect2;
			}

			/// <summary>
			/// Only the Client rectangle is changed. It is first reduced by AdjustForBottomShadow
			/// and then passed to the base calculation. Any other rectangle type is returned
			/// exactly as given, without calling the base method.
			/// </summary>
			public override Rectangle GetRect( ThemeRect rectType, Rectangle rect, ThemeProp props )
			{
				if ( rectType == ThemeRect.Client )
				{
					SystemPagesThemeHelper.AdjustForBottomShadow( ref rect );
					return base.GetRect( rectType, rect, props );
				}
				else
				{
					return rect;
				}
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
				// The shadow is painted after the shape, using the same rectangle the shape was
				// drawn in.
				SystemPagesThemeHelper.DrawBottomShadow( dc, rect, 12 );
			}
			#endregion
		}
		#endregion

		#region ButtonOptional

		/// <summary>
		/// Inverts the usual scheme: a dark fill running from 50 grey to 19 grey with mid-grey text
		/// of 138. The name and the toolbar flag come from BaseButton as with the other colour
		/// styles.
		/// </summary>
		private class ButtonOptional : BaseButton
		{
			#region Public Methods

			public ButtonOptional( ThemeClass themeClass, ThemeSubClassId id, bool toolbar ) :
				base( themeClass, "Optional Button (e.g. Back, Cancel)", id, toolbar )
			{
				_prop.FontColor = new ThemeColorRef( Color.FromArgb( 255, 138, 138, 138 ) );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 50, 50, 50 ) );
				_prop.BgGradientColor = new ThemeColorRef( Color.FromArgb( 255, 19, 19, 19 ) );
				_prop.BgGradient = ThemeGradient.Down;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 19, 19, 19 ) );
			}
			#endregion
		}
		#endregion

		#region ButtonToolbarContainerMain

		/// <summary>
		/// The text colour is transparent and there is no border, so only the flat 64-grey
		/// rectangle shows. ButtonToolbarContainerEdit below differs only in its background colour.
		/// </summary>
		private class ButtonToolbarContainerMain : ThemedButton
		{
			#region Public Methods

			public ButtonToolbarContainerMain( ThemeClass themeClass, ThemeSubClassId id ) :
				base( themeClass, "Toolbar Container - main", id )
			{
				_prop.FontColor = new ThemeColorRef( Color.Transparent, 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 64, 64, 64 ) );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 204, 204, 204 ) );
				_prop.BorderWidth = 0;
				_prop.Shape = ShapeType.Rectangle;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
			}
			#endregion
		}
		#endregion

		#region ButtonToolbarContainerEdit

		private class ButtonToolbarContainerEdit : ThemedButton
		{
			#region Public Methods

			public ButtonToolbarContainerEdit( ThemeClass themeClass, ThemeSubClassId id ) :
				base( themeClass, "Toolbar Container - edit", id )
			{
				_prop.FontColor = new ThemeColorRef( Color.Transparent, 0, 0 );
				_prop.BgColor = new ThemeColorRef( Color.FromArgb( 255, 35, 46, 57 ) );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 204, 204, 204 ) );
				_prop.BorderWidth = 0;
				_prop.Shape = ShapeType.Rectangle;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
			}
			#endregion
		}
		#endregion

		#region ButtonToolbar

		/// <summary>
		/// Keeps three full property sets built in the constructor. The base class supplies _prop,
		/// and _hotProp and _downProp are created here against the same _theme. All three use font
		/// size 9, white text and a 1-pixel rectangle.
		/// </summary>
		private class BaseButtonToolbar : ThemedButton
		{
			#region Fields

			/// <summary>
			/// These fields are protected so that a derived constructor, such as
			/// ButtonToolbarDark's, can change them after this constructor has filled them in.
			/// </summary>
			protected ThemeProp _hotProp;
			protected ThemeProp _downProp;
			#endregion

			#region Public Methods

			public BaseButtonToolbar( ThemeClass themeClass, string name, ThemeSubClassId id ) :
				base( themeClass, name, id )
			{
				_prop.FontColor = new ThemeColorRef( Color.White, 0, 0 );
				_prop.FontSize = 9;
				_prop.BgColor = new ThemeColorRef( Color.Transparent );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( Color.Transparent );
				_prop.BorderWidth = 1;
				_prop.Shape = ShapeType.Rectangle;

				// In the hover set the background becomes black and the border white, while the
				// normal set leaves both transparent.
				_hotProp = new ThemeProp( _theme, null );
				_hotProp.FontColor = new ThemeColorRef( Color.White, 0, 0 );
				_hotProp.FontSize = 9;
				_hotProp.BgColor = new ThemeColorRef( Color.Black );
				_hotProp.BgGradient = ThemeGradient.None;
				_hotProp.BorderColor = new ThemeColorRef( Color.White );
				_hotProp.BorderWidth = 1;
				_hotProp.Shape = ShapeType.Rectangle;

				// The pressed set keeps a black background but a transparent border, so the white
				// outline shows only on hover.
				_downProp = new ThemeProp( _theme, null );
				_downProp.FontColor = new ThemeColorRef( Color.White, 0, 0 );
				_downProp.FontSize = 9;
				_downProp.BgColor = new ThemeColorRef( Color.Black );
				_downProp.BgGradient = ThemeGradient.None;
				_downProp.BorderColor = new ThemeColorRef( Color.Transparent );
				_downProp.BorderWidth = 1;
				_downProp.Shape = ShapeType.Rectangle;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				// Pressed is tested before MouseHover. Any other state value draws with the normal
				// _prop.
				if ( state == ControlState.Pressed )
				{
					ThemeHelper.DrawThemeShape( dc, rect, _downProp, props, state );
				}
				else if ( state == ControlState.MouseHover )
				{
					ThemeHelper.DrawThemeShape( dc, rect, _hotProp, props, state );
				}
				else
				{
					ThemeHelper.DrawThemeShape( dc, rect, _prop, props, state );
				}
			}
			#endregion
		}

		private class ButtonToolbar : BaseButtonToolbar
		{
			#region Public Methods

			public ButtonToolbar( ThemeClass themeClass, ThemeSubClassId id ) :
				base( themeClass, "Toolbar Button", id )
			{
			}

			/// <summary>
			/// Ignores the caller's props and passes a fresh ThemeProp whose only setting is a
			/// 64-grey background. That matches ToolbarContainerMain's fill, so the transparent
			/// normal state is drawn over that colour in the preview.
			/// </summary>
			public override void DrawPreview( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				ThemeProp temp = new ThemeProp( _theme, null );
				temp.BgColor = new ThemeColorRef( Color.FromArgb( 255, 64, 64, 64 ) );

				base.DrawPreview( dc, rect, temp, state );
			}
			#endregion
		}

		private class ButtonToolbarDark : BaseButtonToolbar
		{
			#region Public Methods

			public ButtonToolbarDark( ThemeClass themeClass, ThemeSubClassId id ) :
				base( themeClass, "Toolbar Button - dark", id )
			{
				// Making the normal background black as well leaves the white hover border as the
				// only visible difference between the normal and hover states.
				_prop.BgColor = new ThemeColorRef( Color.Black );
				_hotProp.BgColor = new ThemeColorRef( Color.Black );
			}
			#endregion
		}
		#endregion

		#endregion
	}
}
