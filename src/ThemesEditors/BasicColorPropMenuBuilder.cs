/*
 * Builds the drop-down contents for a plain Color property: a theme color picker, then optional
 * Default Color, No Color and More Colors items chosen by an Options bit mask. Every choice goes
 * through SelectColor, which stores the color, reports it to the host through the base
 * OnItemSelected with this builder's id, and closes the menu. SetHost must have been called before
 * any item is clicked, since both reporting and closing go through the host.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;

using Resource = PelteMex.DesignerCore.ThemeEditors.Resource;


namespace PelteMex.ThemesEditors
{
    public class BasicColorPropMenuBuilder : ThemePropMenuBuilder
    {
        /// <summary>
        /// Bit flags, so items combine; for example DefaultColor | MoreColors is 0x05 and yields
        /// the picker, a separator, Default Color and More Colors.
        /// </summary>
        [Flags]
        public enum Options
        {
            None            = 0,

            DefaultColor    = 0x01,
            NoColor         = 0x02,
            MoreColors      = 0x04
        }


        #region Public Interface

        /// <summary>
        /// Shows only More Colors after the picker.
        /// </summary>
        public BasicColorPropMenuBuilder(int Id, object value, Theme theme)
                : this(Id, value, theme, Options.MoreColors)
        {
        }

        public BasicColorPropMenuBuilder(int Id, object value, Theme theme, Options options)
                : base(Id)
        {
            _theme = theme;
            // A null value starts from Black; any other value is unboxed as Color, so it must be a
            // boxed Color or the cast throws.
            _color = value != null ? (Color)value : Color.Black;
            _options = options;
        }

        #endregion


        #region Menu Callbacks

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            
            _picker = new ThemeColorPickerToolStripItem(_theme, true);
            _picker.ItemSelected += new ThemeColorPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);

            menu.Items.Add(_picker);

            // The separator appears only when at least one extra item follows the picker.
            if (_options != Options.None)
            {
                menu.Items.Add(new ToolStripSeparator());
            }

            if ((_options & Options.DefaultColor) != 0)
            {
                menu.Items.Add("Default Color", null, OnDefaultColor);
            }

            if ((_options & Options.NoColor) != 0)
            {
                menu.Items.Add("No Color", null, OnNoColor);
            }

            if ((_options & Options.MoreColors) != 0)
            {
                menu.Items.Add("More Colors...", Resource.ColorHS, OnMoreColors);
            }
        }

        #endregion


        #region Callbacks

        private void picker_ItemSelected(ThemeColorRef colorRef, Color actualColor)
        {
            SelectColor(colorRef, actualColor);
        }

        private void SelectColor(ThemeColorRef? colorRef, Color color)
        {
            _color = color;
            OnItemSelected(_color);
            CloseMenu();
        }

        private void OnDefaultColor(object sender, EventArgs e)
        {
            // Reports the color already held, which is the constructor value or the last choice,
            // unchanged.
            SelectColor(null, _color);
        }

        private void OnNoColor(object sender, EventArgs e)
        {
            SelectColor(Color.Transparent, Color.Transparent);
        }

        /// <summary>
        /// Seeds the color dialog with the current color; cancelling leaves _color untouched and
        /// just closes the menu.
        /// </summary>
        private void OnMoreColors(object sender, EventArgs e)
        {
            Color clr = _color;
            if (GetCustomColor(ref clr))
            {
                SelectColor(clr, clr);
            }
            else
            {
                CloseMenu();
            }
        }

        #endregion


        private Theme _theme;
        private ThemeColorPickerToolStripItem _picker;

        private Color _color;
        private Options _options;
    }
}
