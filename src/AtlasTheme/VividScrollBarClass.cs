/*
 * Registers one scroll bar subclass, "Default ScrollBar", under system group id 0, 0, with no
 * changes to the inherited ThemedScrollBar behavior.
 */
using System.Windows.Forms;

using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class VividScrollBarClass : ThemeScrollBarClass
	{
        public VividScrollBarClass(Theme theme) : base(theme, null)
        {
            AddSubClass(new DfltScrollBar(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

        class DfltScrollBar : ThemedScrollBar
        {
            public DfltScrollBar(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Default ScrollBar", id)
            {
            }
        }
	}
}
