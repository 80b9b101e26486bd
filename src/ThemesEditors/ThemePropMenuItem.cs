/*
 * Menu item that hosts a builder in its own submenu and relays that builder's selections through
 * ItemSelected, so an outer builder can act on them.
 */
using System.Drawing;
using System.Windows.Forms;


namespace PelteMex.ThemesEditors
{
    public class ThemePropMenuItem : ToolStripMenuItem, IThemePropMenuHost
    {
        #region Public Interface

        public delegate void ItemSelectedEvent(int Id, object value);
        public event ItemSelectedEvent ItemSelected;

        public ThemePropMenuItem(string text, Image image, ThemePropMenuBuilder menu)
                : base(text, image)
        {
            _menu = menu;
            _menu.SetHost(this);

            ToolStripDropDownMenu menuDrop = new ToolStripDropDownMenu();
            DropDown = menuDrop;
            _menu.AddMenuItems(menu: menuDrop);
        }
        #endregion

        #region IThemePropMenuHost implementation

        /// <summary>
        /// Ignoring close here leaves closing to the outer builder, which after handling the
        /// relayed selection closes the whole menu through its own host, as
        /// SubClassIdPropMenuBuilder does.
        /// </summary>
        public void CloseMenu()
        {
            // NOTE: don't do anything
        }

        public void OnItemSelected(int Id, object value)
        {
            if (ItemSelected != null)
            {
                ItemSelected(Id, value);
            }
        }
        #endregion

        private ThemePropMenuBuilder _menu;
    }
}
