/*
 * Registers one system-group text box style with a white fill, grey one-pixel border, RoundedRect1
 * shape and font size 14; drawing is left to ThemeSubClass.
 */
using System.Drawing;
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
	public class CompassEditClass : ThemeEditClass
	{
		#region Construction

		/// <summary>
        /// CompassEditClass constructor
		/// </summary>
        public CompassEditClass(Theme theme)
            : base( theme, null )
		{
            AddSubClass(new DfltEdit(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

		#endregion

        #region Default Edit Control

        private class DfltEdit : ThemeSubClass
        {
            public DfltEdit(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Text Box", id)
            {
                // Uses the one-argument ThemeColorRef form with a fixed colour, unlike the
                // three-argument form in the button styles.
                _prop.BgColor = new ThemeColorRef(Color.White);
                _prop.BorderColor = new ThemeColorRef(Color.FromArgb(172, 172, 172));
                _prop.BorderWidth = 1;
                _prop.Shape = ShapeType.RoundedRect1;
                _prop.FontSize = 14;
            }
        }
        #endregion
    }
}
