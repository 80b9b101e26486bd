/*
 * Top-level drop-down that hosts one builder: it fills itself from the builder, relays the
 * builder's selections through ItemSelected, and closes itself when the builder asks.
 */
using PelteMex.WinControls;


namespace PelteMex.ThemesEditors
{
    public class ThemePropDropDownMenu : ToolStripDropDownMenuEx, IThemePropMenuHost
    {
        #region Public Interface

        public delegate void ItemSelectedEvent(int Id, object value);
        public event ItemSelectedEvent ItemSelected;
        
        public ThemePropDropDownMenu(ThemePropMenuBuilder menu)
        {
            _menuBuilder = menu;
            // The host is set before the items are added, so a callback from any item finds it in
            // place.
            _menuBuilder.SetHost(this);
            _menuBuilder.AddMenuItems(menu: this);
        }
        #endregion

        #region IThemePropMenuHost implementation

        public void CloseMenu()
        {
            Close();
        }

        public void OnItemSelected(int Id, object value)
        {
            if (ItemSelected != null)
            {
                ItemSelected(Id, value);
            }
        }
        #endregion

        private ThemePropMenuBuilder _menuBuilder;
    }
}
