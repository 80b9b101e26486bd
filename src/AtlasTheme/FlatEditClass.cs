/*
 * Registers one text box look under System-group id 0; its constructor fixes the colors, border
 * width, shape and font size in the inherited properties.
 */
using System.Drawing;

using PelteMex.Themes;
using PelteMex.Core;

namespace PelteMex.AtlasTheme
{
	public class FlatEditClass : ThemeEditClass
	{
		public FlatEditClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new DfltEdit(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

       private class DfltEdit : ThemeSubClass
       {
           public DfltEdit(ThemeClass themeClass, ThemeSubClassId id)
               : base(themeClass, "Default Text Box", id)
           {
                // Unlike the other flat classes, this look derives straight from ThemeSubClass and
                // builds its colors with the one-argument ThemeColorRef constructor.
                _prop.BgColor = new ThemeColorRef(Color.White);
                _prop.BorderColor = new ThemeColorRef(Color.Black);
                _prop.BorderWidth = 0;
                _prop.Shape = ShapeType.Rectangle;
                _prop.FontSize = 14;
           }
       }
    }
}
