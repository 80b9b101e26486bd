/*
 * Shows an atom layout value in a property pane as the picker's image for it, and fills the
 * drop-down menu through a new AtomLayoutPropMenuBuilder that is given the current value and has
 * this editor set as its host.
 */
using PelteMex.Atom;
using PelteMex.ThemesEditors;
using System.Drawing;
using System.Windows.Forms;


namespace PelteMex.Dialogs
{
	public class AtomLayoutPropPaneEditor : ThemePropPaneEditor
	{
		private AtomLayoutPropMenuBuilder _menu;

		public AtomLayoutPropPaneEditor()
		{
			// Adds the Instance flag to the change flags inherited from the base editor and keeps
			// any flags already set there.
			_changeFlags |= PelteMex.WinControls.PropertyEditorChangeFlag.Instance;
			DropDownStyle = PelteMex.WinControls.PropertyDropDown.Style.ComboBox;
			SizeForContent(30, 30);
		}

		protected override void PaintValue(Graphics g, Rectangle bounds, object value)
		{
			if (value == null)
				return;

			// The value must be an AtomLayoutType; nothing is drawn when the picker has no image
			// for it.
			Image icon = AtomLayoutPicker.AtomLayoutImage((AtomLayoutType)value);
			if (icon != null)
				g.DrawImage(icon, bounds);
		}

		protected override void AddMenuItems(PropPaneDropDownMenu menu, object value, PelteMex.Themes.Theme theme, PelteMex.Themes.Theme.Class classType)
		{
			// A new builder replaces the previous one each time the menu is filled, so _menu
			// always refers to the latest menu.
			_menu = new AtomLayoutPropMenuBuilder(0, value);
			_menu.SetHost(this);
			_menu.AddMenuItems(menu);
		}
	}
}
