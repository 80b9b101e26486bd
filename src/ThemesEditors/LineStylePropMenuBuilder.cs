/*
 * Builds the drop-down for a line-style property held as ThemeEnumRef<ThemeLineStyle>: a
 * line-style picker drawn from the theme and a Use Default Line Style item. Picking sets SetVal to
 * the chosen style, the default item sets it to null, and either way the updated _newVal goes to
 * the host before the menu closes.
 */
using System;
using System.Windows.Forms;
using PelteMex.Themes;
using PelteMex.ThemeEditors;


namespace PelteMex.ThemesEditors
{
    public class LineStylePropMenuBuilder : ThemePropMenuBuilder
    {
        public LineStylePropMenuBuilder(int Id, object value, Theme theme, Theme.Class classType)
                : base(Id)
        {
            _theme = theme;
            if (value != null)
            {
                _newVal = (ThemeEnumRef<ThemeLineStyle>)value;
            }
            else
            {
                // A null value starts from a fresh reference built with null and 0, so the menu
                // still has a reference to update.
                _newVal = new ThemeEnumRef<ThemeLineStyle>(null, 0);
            }
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            ThemeLineStylePickerToolStripItem picker = new ThemeLineStylePickerToolStripItem(_theme);
            picker.ItemSelected += new ThemeLineStylePickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(picker);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Line Style", null, OnDefault);
        }

        private void picker_ItemSelected(ThemeLineStyle lineStyle)
        {
            _newVal.SetVal = lineStyle;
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
        private ThemeEnumRef<ThemeLineStyle> _newVal;
    }
}
