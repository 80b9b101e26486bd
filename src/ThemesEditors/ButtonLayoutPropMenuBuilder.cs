using System;
using System.Windows.Forms;

using PelteMex.Atom;
using PelteMex.Themes;
using PelteMex.ThemeEditors;


namespace PelteMex.ThemesEditors
{
    /// <summary>
    /// Builds the button layout menu. It reports a bare SmartSymLayout with no reference wrapper.
    /// </summary>
    public class ButtonLayoutPropMenuBuilder : ThemePropMenuBuilder
    {
        public ButtonLayoutPropMenuBuilder(int Id, object value)
                : base(Id)
        {
            if (value != null)
            {
                _newVal = (SmartSymLayout)value;
            }
            else
            {
                // TopCenter is both the starting value when none is given and the value "Use
                // Default Layout" sends.
                _newVal = SmartSymLayout.TopCenter;
            }
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            ButtonLayoutPickerToolStripItem picker = new ButtonLayoutPickerToolStripItem();
            picker.ItemSelected += new ButtonLayoutPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(picker);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Layout", null, OnDefault);
        }

        private void picker_ItemSelected(SmartSymLayout layout)
        {
            _newVal = layout;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private void OnDefault(object sender, EventArgs e)
        {
            // There is no inherited state here. The default is reported as TopCenter itself.
            _newVal = SmartSymLayout.TopCenter;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private SmartSymLayout _newVal;
    }
}
