/*
 * Registers one text box subclass, "Default Text Box", under system group id 0, 0. Its constructor
 * sets a 1-pixel border and font size 16.
 */
using System.Windows.Forms;

using System.Drawing;
using System.Drawing.Drawing2D;

using PelteMex.Core;
using PelteMex.LWData;
using PelteMex.Themes;
using PelteMex;

namespace PelteMex.AtlasTheme
{
	public class VividEditClass : ThemeEditClass
	{
        private class DfltEdit : ThemeSubClass
        {
            public DfltEdit(ThemeClass themeClass, ThemeSubClassId id) :
                base(themeClass, "Default Text Box", id)
            {
                // Both colors are given with a null color and only the numbers 0 and 1.
                _prop.BgColor = new ThemeColorRef(null, 0);
                _prop.BorderColor = new ThemeColorRef(null, 1);
                _prop.BorderWidth = 1;
                _prop.FontSize = 16;
            }
        }

		public VividEditClass(Theme theme) : base(theme, null)
		{
            AddSubClass(new DfltEdit(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}
	}
}
