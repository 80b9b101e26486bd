/*
 * Registers one combo box subclass, "Default Combo Box", under system group id 0, 0, which keeps
 * the inherited ThemedComboBox behavior with no changes.
 */
using System.Windows.Forms;

using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class VividComboBoxClass : ThemeComboBoxClass
	{
        public VividComboBoxClass(Theme theme) : base(theme, null)
        {
            AddSubClass(new DfltComboBox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

        class DfltComboBox : ThemedComboBox
        {
            public DfltComboBox(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Default Combo Box", id)
            {
            }
        }
	}
}
