/*
 * Registers one text box subclass in the system group; its props take fill and border from theme
 * color references, with a border width of 1 and a font size of 16.
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class BmsDfltEditClass : ThemeEditClass
	{
		public BmsDfltEditClass( Theme theme )
			: base( theme, null )
		{
			AddSubClass( new DfltEdit( this, new ThemeSubClassId(
				ThemeSubClassGroup.System, 0, 0 ) ) );
		}

		class DfltEdit : ThemeSubClass
		{
			public DfltEdit( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Default Text Box", id )
			{
				_prop.BgColor = new ThemeColorRef( null, 0, 0 );
				_prop.BorderColor = new ThemeColorRef( null, 1, 0 );
				_prop.BorderWidth = 1;
				_prop.FontSize = 16;
			}
		}
	}
}
