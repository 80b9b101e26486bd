/*
 * Registers one combo box subclass in the system group with id 0, 0; it adds nothing to the base
 * combo box drawing beyond its name.
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class BmsDfltComboBoxClass : ThemeComboBoxClass
	{
		public BmsDfltComboBoxClass( Theme theme )
			: base( theme, null )
		{
			AddSubClass( new DfltComboBox( this, new ThemeSubClassId(
				ThemeSubClassGroup.System, 0, 0 ) ) );
		}

		class DfltComboBox : ThemedComboBox
		{
			public DfltComboBox( ThemeClass themeClass, ThemeSubClassId id )
				: base( themeClass, "Default Combo Box", id )
			{
			}
		}
	}
}
