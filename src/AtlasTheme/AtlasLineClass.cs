/*
 * Gives the Atlas line theme class a single subclass, named "Line", registered under the System
 * group with id (0, 0).
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasLineClass : ThemeLineClass
	{
		public AtlasLineClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new NornalLine(this,
				new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class NornalLine : ThemedLine
		{
			public NornalLine(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "Line", id)
			{
			}
		}
	}
}
