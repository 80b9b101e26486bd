/*
 * Gives the Atlas tab control theme class one subclass, "Windows Tab Control", registered under
 * the System group with id (2, 0).
 */
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasTabControlClass : ThemeTabControlClass
	{
		public AtlasTabControlClass(Theme theme)
			: base(theme, null)
		{
			AddSubClass(new WinTabControl(this,
				new ThemeSubClassId(ThemeSubClassGroup.System, 2, 0)));
		}

		private class WinTabControl : ThemedTabControl
		{
			public WinTabControl(ThemeClass themeClass, ThemeSubClassId id)
				: base(themeClass, "Windows Tab Control", id)
			{
			}
		}
	}
}
