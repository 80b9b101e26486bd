/*
 * Registers one combo box subclass, "Windows Combo Box", under the System group with id (0, 0) on
 * the Atlas combo box theme class.
 */
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasComboBoxClass : ThemeComboBoxClass
	{
		public AtlasComboBoxClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new WinComboBox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class WinComboBox : ThemedComboBox
		{
			public WinComboBox(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Windows Combo Box", id)
			{
			}
		}
	}
}
