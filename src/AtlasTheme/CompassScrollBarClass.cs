/*
 * Registers one system-group scroll bar style, whose nested subclass adds only its display name
 * and leaves everything else to ThemedScrollBar.
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
    public class CompassScrollBarClass : ThemeScrollBarClass
    {
        /// <summary>
        /// CompassScrollBarClass constructor
        /// </summary>
        public CompassScrollBarClass(Theme theme)
            : base( theme, null )
        {
            // The single registered style takes id (System, 0, 0).
            AddSubClass(new DfltScrollBar(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

		#region DfltScrollBar Class Definition

        private class DfltScrollBar : ThemedScrollBar
        {
            public DfltScrollBar(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default ScrollBar", id)
            { }
        }
        #endregion
    }
}
