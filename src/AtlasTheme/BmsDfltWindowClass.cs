/*
 * Registers one page subclass in the system group whose parts are all the same frame part: a flat
 * rectangle with no gradient and a border width of 0.
 */
using System.Drawing;

using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class BmsDfltWindowClass : ThemeWindowClass
	{
		public BmsDfltWindowClass( Theme theme ) : base( theme, null )
		{
			AddSubClass( new DfltWindow( this, new ThemeSubClassId(
				 ThemeSubClassGroup.System, 0, 0 ) ) );
		}

		class DfltWindow : ThemedWindow
		{
			public DfltWindow( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Default Page", id )
			{
			}

			/// <summary>
			/// Every part value maps to a new mainPart, so the window has one appearance for all
			/// its parts.
			/// </summary>
			protected override ThemePart CreatePart( ThemedWindow.Part part )
			{
				return new mainPart( this );
			}


			class mainPart : ThemePart
			{
				public mainPart( ThemeSubClass subClass )
					: base( subClass, "Frame" )
				{
					_prop.BgColor = new ThemeColorRef( null, 0, 0 );
					_prop.BgGradient = ThemeGradient.None;
					_prop.BorderColor = new ThemeColorRef( null, null, 0 );
					_prop.BorderWidth = 0;
					_prop.Shape = ShapeType.Rectangle;
				}
			}
		}
	}
}
