/*
 * Registers one scroll bar subclass, "Windows ScrollBar", under the System group with id (0, 0) on
 * the Atlas scroll bar theme class.
 */
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasScrollBarClass : ThemeScrollBarClass
	{
		public AtlasScrollBarClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new WinScrollBar(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class WinScrollBar : ThemedScrollBar
		{
			public WinScrollBar(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Windows ScrollBar", id)
			{
			}
		}
	}
}
