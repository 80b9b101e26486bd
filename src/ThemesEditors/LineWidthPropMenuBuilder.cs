/*
 * Builds the drop-down for a line-thickness property held as a ThemeIntRef: a width picker and a
 * Use Default Line Thickness item. Each follows the same path of setting SetVal, reporting to the
 * host and closing, with a null SetVal meaning the default.
 */
using System;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;


namespace PelteMex.ThemesEditors
{
    public class LineWidthPropMenuBuilder : ThemePropMenuBuilder
    {
        public LineWidthPropMenuBuilder(int Id, object value, Theme theme, Theme.Class classType)
                : base(Id)
        {
            _theme = theme;
            if (value != null)
            {
                _newVal = (ThemeIntRef)value;
            }
            else
            {
                _newVal = new ThemeIntRef(null, 0);
            }
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            // The picker offers only these five widths; no other thickness can be picked here,
            // though an existing one is kept until a choice is made.
            ThemeLineWidthPickerToolStripItem picker = new ThemeLineWidthPickerToolStripItem(_theme, new int[] { 1, 2, 4, 6, 8 });
            picker.ItemSelected += new ThemeLineWidthPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(picker);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Line Thickness", null, OnDefault);
        }

        private void picker_ItemSelected(int lineWidth)
        {
            _newVal.SetVal = lineWidth;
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
        private ThemeIntRef _newVal;
    }
}
