/*
 * Property-pane editor for theme values. It paints the selected Theme's preview in a 64x48 cell
 * and builds its dropdown from an AtomThemePropMenuBuilder given this editor as host. Attach calls
 * InitValue, which on the first call takes the AppMngr from an Atom that owns one of the property
 * instances; later calls only repaint. A new menu builder is created each time menu items are
 * added.
 */
using System.Drawing;

using PelteMex.WinControls;
using PelteMex.Themes;
using PelteMex.ThemesEditors;
using PelteMex.Atom;
using PelteMex.AppManager;

namespace PelteMex.Dialogs
{
	public class ThemePropertyEditor : ThemePropPaneEditor
	{
        private AtomThemePropMenuBuilder _menu;

        private bool _didInit;
        private AppMngr _appMngr;

        public ThemePropertyEditor()
		{
			// Adds the Instance flag to the inherited change flags.
			_changeFlags |= PropertyEditorChangeFlag.Instance;

            DropDownStyle = PropertyDropDown.Style.Button;

            SizeForContent(64, 48);
		}

        public override System.Windows.Forms.Control Attach(PropertyCollection propertyCollection, string displayName)
        {
            System.Windows.Forms.Control c = base.Attach(propertyCollection, displayName);
            InitValue(propertyCollection);
            return c;
        }

        protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			// A null or non-Theme value, such as the default selection, leaves the cell blank.
			if (value == null)
				return;

			Theme t = value as Theme;
			if (t == null)
			{
				return;
			}

			Image preview = t.Preview;
			if (preview != null)
			{
				g.DrawImage(preview, bounds);
			}
		}

        protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, Theme theme, Theme.Class classType)
        {
            // Uses the AppMngr found by InitValue, so Attach must have run first.
            _menu = new AtomThemePropMenuBuilder(0, value, _appMngr);
            _menu.SetHost(this);
            _menu.AddMenuItems(menu);
        }

        private void InitValue(PropertyCollection propertyCollection)
        {
            // The AppMngr lookup runs once per editor; a later Attach with another collection
            // keeps the first result.
            if (_didInit)
            {
                Invalidate();
                return;
            }

            _didInit = true;
            foreach (System.Collections.Generic.KeyValuePair<int, PropertyInstanceList> curInstContainer in propertyCollection)
            {
                foreach(PropertyInstance curInstance in curInstContainer.Value)
                {
                    Atom.Atom curAtom = curInstance.Owner as Atom.Atom;
                    if (curAtom != null && curAtom.AppMngr != null)
                    {
                        _appMngr = curAtom.AppMngr;
                        // The break leaves only the inner loop, so a later container with a
                        // matching Atom replaces the value found earlier.
                        break;
                    }
                }
            }
        }
    }
}
