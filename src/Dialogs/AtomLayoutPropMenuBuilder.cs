/*
 * Fills a property drop-down menu with an atom layout picker item. The chosen layout is reported
 * through the base's OnItemSelected, and then the menu closes.
 */
using System;
using System.Windows.Forms;
using PelteMex.Themes;
using Theme = PelteMex.Themes.Theme;
using PelteMex.Core;
using Microsoft.Win32;
using PelteMex.Atom;
using DC = PelteMex.DesignerCore;

namespace PelteMex.Dialogs
{
	public class AtomLayoutPropMenuBuilder : PelteMex.ThemesEditors.ThemePropMenuBuilder
	{
		private AtomLayoutType _newVal;

		public AtomLayoutPropMenuBuilder(int Id, object value) : base(Id)
		{
			// A null value starts the selection at FreeForm, the same layout that OnDefault sets.
			if (value == null)
				_newVal = AtomLayoutType.FreeForm;
			else
				_newVal = (AtomLayoutType)value;
		}

		protected internal override void AddMenuItems(ToolStripDropDownMenu menu)
		{
			AtomLayoutPickerToolStripItem picker = new AtomLayoutPickerToolStripItem();
			picker.ItemSelected += new AtomLayoutPickerToolStripItem.ItemSelectedEvent(picker_ItemSelected);
			menu.Items.Add(picker);
		}

		private void picker_ItemSelected(AtomLayoutType layout)
		{
			// The choice is stored before it is reported, so _newVal matches what OnItemSelected
			// receives.
			_newVal	= layout;
			OnItemSelected(_newVal);
			CloseMenu();
		}

		private void OnDefault(object sender, System.EventArgs e)
		{
			_newVal = AtomLayoutType.FreeForm;
			OnItemSelected(_newVal);
			CloseMenu();
		}
	}
}
