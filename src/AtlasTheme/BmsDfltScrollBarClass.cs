/*
 * Registers a single scroll bar subclass in the system group with id 0, 0; it inherits all drawing
 * and adds only its name.
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class BmsDfltScrollBarClass : ThemeScrollBarClass
	{
		public BmsDfltScrollBarClass( Theme theme )
			: base( theme, null )
		{
			AddSubClass( new DfltScrollBar( this, new ThemeSubClassId(
				 ThemeSubClassGroup.System, 0, 0 ) ) );
		}

		class DfltScrollBar : ThemedScrollBar
		{
			public DfltScrollBar( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Default ScrollBar", id )
			{
			}
		}
	}
}
