/*
 * Builds the drop-down for a gradient property held as a ThemeEnumRef<ThemeGradient>: a gradient
 * picker previewed with the two colors passed in, then Use Default Gradient. A pick sets SetVal to
 * the gradient, the default item sets SetVal to null, and both report _newVal to the host and
 * close the menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;


namespace PelteMex.ThemesEditors
{
    public class GradientPropMenuBuilder : ThemePropMenuBuilder
    {
        public GradientPropMenuBuilder(int Id, object value, Color color1, Color color2, Theme theme, Theme.Class classType)
                : base(Id)
        {
            _theme = theme;
            // The two colors only feed the picker's previews; they are not part of the reported
            // value.
            _color1 = color1;
            _color2 = color2;

            if (value != null)
            {
                _newVal = (ThemeEnumRef<ThemeGradient>)value;
            }
            else
            {
                _newVal = new ThemeEnumRef<ThemeGradient>(null, 0);
            }
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            _picker = new ThemeGradientPickerToolStripItem(_theme, _color1, _color2);
            _picker.ItemSelected += new ThemeGradientPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(_picker);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Gradient", null, OnDefault);
        }

        private void picker_ItemSelected(ThemeGradient gradient)
        {
            _newVal.SetVal = gradient;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private void OnDefault(object sender, EventArgs e)
        {
            // A null SetVal is how this menu expresses the default choice.
            _newVal.SetVal = null;
            OnItemSelected(_newVal);
            CloseMenu();
        }

        private Theme _theme;
        private ThemeGradientPickerToolStripItem _picker;
        private ThemeEnumRef<ThemeGradient> _newVal;
        private Color _color1, _color2;
    }
}
