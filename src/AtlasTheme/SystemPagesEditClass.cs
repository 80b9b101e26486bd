/*
 * Registers a single text box style for system pages, under the Default id 0: a white fill with a
 * dark-grey, 1-pixel, RoundedRect1 border. Its client area is shrunk to make room for an inner
 * shadow, and its drawing adds that shadow.
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class SystemPagesEditClass : ThemeEditClass
	{
		#region Class Ids

		internal enum EditSubClassId
		{
			Default
		}
		#endregion

		public SystemPagesEditClass( Theme theme ) : base( theme, null )
		{
			AddSubClass( new SystemPagesEdit( this, new ThemeSubClassId( ThemeSubClassGroup.System, 0, (int) EditSubClassId.Default ) ) );
		}

		#region Subclasses

		#region SystemPagesEdit

		private class SystemPagesEdit : ThemeSubClass
		{
			#region Public Methods

			public SystemPagesEdit( ThemeClass themeClass, ThemeSubClassId id ) :
				base( themeClass, "System Pages Text Box", id )
			{
				_prop.BgColor = new ThemeColorRef( Color.White, 0, 0 );
				_prop.BgGradient = ThemeGradient.None;
				_prop.BorderColor = new ThemeColorRef( Color.FromArgb( 255, 64, 64, 64 ), 0, 0 );
				_prop.BorderWidth = 1;
				_prop.Shape = ShapeType.RoundedRect1;
			}

			/// <summary>
			/// Only the Client rectangle is reduced by AdjustForInnerShadow before the base
			/// calculation. Every other rectangle type comes back unchanged.
			/// </summary>
			public override Rectangle GetRect( ThemeRect rectType, Rectangle rect, ThemeProp props )
			{
				if ( rectType == ThemeRect.Client )
				{
					SystemPagesThemeHelper.AdjustForInnerShadow( ref rect );
					return base.GetRect( rectType, rect, props );
				}
				return rect;
			}

			public override void Draw( AtomDC dc, Rectangle rect, ThemeProp props, ControlState state )
			{
				// The base class draws the shape first. The inner shadow is then painted on the
				// same rectangle.
				base.Draw( dc, rect, props, state );
				SystemPagesThemeHelper.DrawInnerShadow( dc, rect, 6 );
			}
			#endregion
		}
		#endregion

		#endregion
	}
}
