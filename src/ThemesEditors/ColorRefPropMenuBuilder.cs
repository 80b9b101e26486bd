/*
 * Builds the drop-down for a ThemeColorRef property: a theme color picker plus fixed Use Default
 * Color, No Color and More Colors items. Each handler updates the held _color reference and
 * reports it to the host with this builder's id; a picker choice replaces the reference entirely,
 * while the other items change parts of it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;

using Resource = PelteMex.DesignerCore.ThemeEditors.Resource;


namespace PelteMex.ThemesEditors
{
    public class ColorRefPropMenuBuilder : ThemePropMenuBuilder
    {
        public ColorRefPropMenuBuilder(int Id, object value, Theme theme, Theme.Class classType)
                : base(Id)
        {
            _theme = theme;

            if (value != null)
            {
                // The value must be a boxed ThemeColorRef; anything else throws on the cast.
                _color = (ThemeColorRef)value;
            }
            else
            {
                _color = new ThemeColorRef(null, null, 0, Color.White);
            }
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            _picker = new ThemeColorPickerToolStripItem(_theme, true);
            _picker.ItemSelected += new ThemeColorPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(_picker);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Color", null, OnDefaultColor);
            menu.Items.Add("No Color", null, OnNoColor);
            menu.Items.Add("More Colors...", Resource.ColorHS, OnMoreColors);
        }

        private void picker_ItemSelected(ThemeColorRef colorRef, Color actualColor)
        {
            Console.WriteLine("Selected color {0}:{1}", colorRef, actualColor);
            // The picker's reference replaces _color entirely; actualColor is only written to the
            // console.
            _color = colorRef;
            OnItemSelected(_color);
            CloseMenu();
        }

        private void OnDefaultColor(object sender, EventArgs e)
        {
            Console.WriteLine("Selected default color");
            _color.Reset();
            OnItemSelected(_color);
            CloseMenu();
        }

        private void OnNoColor(object sender, EventArgs e)
        {
            Console.WriteLine("Selected no color");
            // Only the Color part changes to Transparent; the rest of the reference is kept.
            _color.Color = Color.Transparent;
            OnItemSelected(_color);
            CloseMenu();
        }

        private void OnMoreColors(object sender, EventArgs e)
        {
            Console.WriteLine("Selected more colors");
            Color clr;

            // Seeds the dialog with the explicitly set color when there is one, otherwise with the
            // reference's current value.
            if (_color.Color != null)
                clr = _color.Color.Value;
            else
                clr = _color.CurVal;

            // Cancelling closes the menu without reporting anything.
            if (GetCustomColor(ref clr))
            {
                _color.Color = clr;
                OnItemSelected(_color);
            }
            else
            {
                CloseMenu();
            }
        }

        private Theme _theme;
        private ThemeColorRef _color;
        private ThemeColorPickerToolStripItem _picker;
    }
}
