/*
 * Builds the drop-down for a shape property held as ThemeEnumRef<ShapeType>: a shape picker and
 * Use Default Shape. A picked shape goes into SetVal, the default item clears it to null, and the
 * updated reference is reported to the host before the menu closes.
 */
using System;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;


namespace PelteMex.ThemesEditors
{
    public class ShapePropMenuBuilder : ThemePropMenuBuilder
    {
        public ShapePropMenuBuilder(int Id, object value, Theme theme, Theme.Class classType)
                : base(Id)
        {
            _theme = theme;
            if (value != null)
            {
                _newVal = (ThemeEnumRef<ShapeType>)value;
            }
            else
            {
                _newVal = new ThemeEnumRef<ShapeType>(null, 0);
            }
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            // The picker gets a Graphics created from the menu control itself, so the menu control
            // must already exist when this runs.
            ThemeShapePickerToolStripItem picker = new ThemeShapePickerToolStripItem(menu.CreateGraphics(), _theme);
            picker.ItemSelected += new ThemeShapePickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(picker);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Shape", null, OnDefault);
        }

        private void picker_ItemSelected(ShapeType type)
        {
            _newVal.SetVal = type;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private void OnDefault(object sender, EventArgs e)
        {
            _newVal.SetVal = null;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private Theme _theme;
        private ThemeEnumRef<ShapeType> _newVal;
    }
}
