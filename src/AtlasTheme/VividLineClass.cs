/*
 * Registers the Atlas theme's single line style under the System group's default line id; DfltLine
 * only names itself "Line" and leaves all drawing to ThemedLine.
 */
using System.Drawing.Drawing2D;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
    public class VividLineClass : ThemeLineClass
    {
        public VividLineClass(Theme theme)
            : base(theme, null)
        {
            AddSubClass(new DfltLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, (int)Theme.LineTypes.dfltline, 0)));
        }

        private class DfltLine : ThemedLine
        {
            public DfltLine(ThemeClass themeClass, ThemeSubClassId id) : 
                base(themeClass, "Line", id)
            { }
        }
    }
}
