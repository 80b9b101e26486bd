/*
 * Builds the Atlas edit theme class with one "User Edit" subclass, registered under the System
 * group with id (0, 0).
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class AtlasEditClass : ThemeEditClass
	{
		public AtlasEditClass(Theme theme) : base(theme, null)
		{
			AddSubClass(new UserEdit(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
		}

		private class UserEdit : ThemeSubClass
		{
			public UserEdit(ThemeClass themeClass, ThemeSubClassId id) : base(themeClass, "User Edit", id)
			{
				// The subclass gives edit fields a white background and a one-pixel black border.
				_prop.BgColor = Color.White;
				_prop.BorderColor = Color.Black;
				_prop.BorderWidth = 1;
			}
		}
	}
}
