/*
 * Registers one system-group combo box style, whose nested subclass supplies only its display name
 * and leaves properties and drawing to ThemedComboBox.
 */
using PelteMex.Core;
using PelteMex.Themes;

namespace PelteMex.AtlasTheme
{
    public class CompassComboBoxClass : ThemeComboBoxClass
    {
        /// <summary>
        /// CompassComboBoxClass constructor
        /// </summary>
        public CompassComboBoxClass(Theme theme)
            : base(theme, null)
        {
            // The single registered style takes id (System, 0, 0).
            AddSubClass(new DfltComboBox(this, new ThemeSubClassId(ThemeSubClassGroup.System, 0, 0)));
        }

        #region DfltComboBox Class Definition

        private class DfltComboBox : ThemedComboBox
        {
            public DfltComboBox(ThemeClass themeClass, ThemeSubClassId id)
                : base(themeClass, "Default Combo Box", id)
            { }
        }
        #endregion
    }
}
