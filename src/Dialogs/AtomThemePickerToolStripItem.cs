/*
 * Hosts an AtomThemePicker in a tool strip and relays its selection outward. While the host
 * control is subscribed, the picker's ItemSelected is forwarded to OnItemSelected, which asks the
 * top menu to close and then raises this item's own ItemSelected with the same theme.
 */
using System.Windows.Forms;

using PelteMex.Themes;
using PelteMex.ThemeEditors;
using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
    public class AtomThemePickerToolStripItem : ThemePickerToolStripItem
    {
        public AtomThemePickerToolStripItem(AppMngr appMngr)
            : base(new AtomThemePicker(appMngr))
        {
        }

        public AtomThemePickerToolStripItem(int ctrlWidth, AppMngr appMngr)
            : base(new AtomThemePicker(ctrlWidth, appMngr))
        {
        }

        public AtomThemePicker PickerControl
        {
            get
            {
                // Null when the hosted control is not an AtomThemePicker; both constructors pass
                // one, so the subscribe methods can use it directly.
                return Control as AtomThemePicker;
            }
        }

        public delegate void ItemSelectedEvent(Theme theme);
        public event ItemSelectedEvent ItemSelected;
        protected void OnItemSelected(Theme theme)
        {
            // The menu close is requested before any subscriber runs.
            CloseTopMenu();

            if (ItemSelected != null)
                ItemSelected(theme);
        }

        protected override void OnSubscribeControlEvents(Control control)
        {
            base.OnSubscribeControlEvents(control);
            PickerControl.ItemSelected += new AtomThemePicker.ItemSelectedEvent(OnItemSelected);
        }

        protected override void OnUnsubscribeControlEvents(Control control)
        {
            base.OnUnsubscribeControlEvents(control);
            // A new delegate detaches the one added on subscribe, because delegates compare equal
            // when they share a target and method.
            PickerControl.ItemSelected -= new AtomThemePicker.ItemSelectedEvent(OnItemSelected);
        }
    }
}
