/*
 * Fills a theme property's dropdown menu with a theme picker, a separator and a "Use Default
 * Theme" entry. Both paths report through the inherited OnItemSelected and then close the menu,
 * with null standing for the default theme.
 */
using System;
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemesEditors;
using PelteMex.AppManager;
using PelteMex.WinControls;


namespace PelteMex.Dialogs
{
    public class AtomThemePropMenuBuilder : ThemePropMenuBuilder
    {
        private AppMngr _appMngr;

        public AtomThemePropMenuBuilder(int Id, object value, AppMngr appMngr): base(Id)
        {
            // Source of the themes the picker lists.
            _appMngr = appMngr;
        }

        protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
        {
            // add the library toolbar
            AtomThemePickerToolStripItem _library = new AtomThemePickerToolStripItem(_appMngr);
            // Each call builds a new picker item and subscribes to it.
            _library.ItemSelected += new AtomThemePickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
            menu.Items.Add(_library);
            menu.Items.Add(new ToolStripSeparator());
            menu.Items.Add("Use Default Theme", null, new System.EventHandler(OnDefault));
        }

        private void picker_ItemSelected(Theme theme)
        {
            OnItemSelected(theme);
            CloseMenu();
        }

        private void OnDefault(object sender, EventArgs e)
        {
            // Null is the selection that stands for the default theme.
            OnItemSelected(null);
            CloseMenu();
        }
    }
}
