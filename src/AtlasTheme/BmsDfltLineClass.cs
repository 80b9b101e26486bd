/*
 * Registers a single system line subclass for the theme, with all of its drawing left to the
 * ThemedLine base class.
 */
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
    using PelteMex.Themes;

    public class BmsDfltLineClass : ThemeLineClass
    {
        public BmsDfltLineClass(Theme theme)
            : base(theme, null)
        {

            AddSubClass(new DfltLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

        /// <summary>
        /// Adds nothing but a display name, so any line painting comes from ThemedLine.
        /// </summary>
        private class DfltLine : ThemedLine
        {
            public DfltLine(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Line", id)
            {
            }
        }
    }
}
