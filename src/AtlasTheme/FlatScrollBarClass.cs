/*
 * Registers one scroll bar look with the theme under System-group id 0; the nested DfltScrollBar
 * only supplies its display name and keeps every ThemedScrollBar default.
 */
using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class FlatScrollBarClass : ThemeScrollBarClass
	{
		public FlatScrollBarClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new DfltScrollBar(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class DfltScrollBar : ThemedScrollBar
        {
            public DfltScrollBar(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default ScrollBar", id) { }
        }
    }
}
