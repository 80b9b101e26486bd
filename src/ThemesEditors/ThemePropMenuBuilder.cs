using System.Drawing;
using System.Windows.Forms;

using PelteMex.WinControls;


namespace PelteMex.ThemesEditors
{
    /// <summary>
    /// Base for the builders that fill a theme property menu. Derived classes add items and report
    /// choices through the host given by SetHost.
    /// </summary>
    public class ThemePropMenuBuilder
    {
        /// <summary>
        /// The private constructor forces every builder to be given an id.
        /// </summary>
        private ThemePropMenuBuilder() { }

        public ThemePropMenuBuilder(int Id)
        {
            _id = Id;
        }

        #region IThemePropMenuHost related methods

        // This method is normally called just once to establish the parent 
        // ThemePropDropDownMenu or ThemeMenuItem which will handle our callbacks

        // We do not expect the host to be reset throughout our lifetime, but 
        // make it a protected internal so package derived classes can do it for 
        // us if they want.

        protected internal void SetHost(IThemePropMenuHost menuHost)
        {
            _menuHost = menuHost;
        }
        #endregion

        protected IThemePropMenuHost _menuHost;

        protected internal virtual void AddMenuItems(ToolStripDropDownMenu menu) { }

        protected void CloseMenu()
        {
            // Just call back to our host.  In the case of a ThemePropDropDownMenu 
            // host, it should close the menu itself.  In the case of a 
            // ThemePropMenuItem host, it should ignore the call.

            _menuHost.CloseMenu();
        }

        protected void OnItemSelected(object value)
        {
            // In this method, we call back to our host to allow it to handle item 
            // selection.  This version assumes that our derived class will supply 
            // the left side value (via the _id member)

            _menuHost.OnItemSelected(_id, value);
        }

        protected void OnItemSelected(int Id, object value)
        {
            // In this version, the derived class will pass both the Id and value to 
            // us, so it must be passing multiple values up through SetHost (a 
            // ThemeMenuItem with a ThemeMenuBuilder) or SetActiveMenu (a 
            // ThemePropMenuDropdown)

            _menuHost.OnItemSelected(Id, value);
        }

        /// <summary>
        /// Shows the colour dialog starting at clr. On OK, clr is replaced and true is returned. On
        /// cancel, clr is unchanged and false is returned.
        /// </summary>
        protected bool GetCustomColor(ref Color clr)
        {
            ColorPicker dlg = new ColorPicker();
            dlg.Color = clr;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                clr = dlg.Color;
                return true;
            }
            return false;
        }


        /// <summary>
        /// The id reported with every single-value selection.
        /// </summary>
        protected int _id;
    }
}
