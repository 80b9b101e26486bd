/*
 * Registers one combo box look with the theme under System-group id 0; the nested DfltComboBox
 * only supplies its display name and keeps every ThemedComboBox default.
 */
using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class FlatComboBoxClass : ThemeComboBoxClass
	{
		public FlatComboBoxClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new DfltComboBox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class DfltComboBox : ThemedComboBox
        {
            public DfltComboBox(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Combo Box", id) { }
        }
    }
}
