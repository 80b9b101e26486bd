/*
 * Registers the theme's line class with one system subclass, DfltLine, named "Line", which
 * overrides nothing and so draws entirely through ThemedLine.
 */
using PelteMex.Themes;




namespace PelteMex.AtlasTheme
{
    public class CompassLineClass : ThemeLineClass
    {
        public CompassLineClass(Theme theme)
            : base(theme, null)
        {
            AddSubClass(new DfltLine(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

        private class DfltLine : ThemedLine
        {
            public DfltLine(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Line", id)
            {

            }
        }


    }
}
