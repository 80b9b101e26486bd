/*
 * Hosts an AtomLayoutPicker in a tool strip item and re-raises the picker's ItemSelected as this
 * item's own event, closing the top menu first. The forwarding handler is attached and detached
 * through the base's control event hooks, so it is active only while the control is hosted.
 */
using PelteMex.ThemeEditors;
using System.Windows.Forms;
using PelteMex.Themes;
using DA = PelteMex.Atom;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// tool strip item that just contains an atom layout picker
	/// </summary>
	public class AtomLayoutPickerToolStripItem: ThemePickerToolStripItem
	{
		public event ItemSelectedEvent ItemSelected;

		public delegate void ItemSelectedEvent(DA.AtomLayoutType layout);

		public AtomLayoutPicker PickerControl
		{
			get
			{
				return	Control as AtomLayoutPicker;
			}
		}

		public AtomLayoutPickerToolStripItem() : base(new AtomLayoutPicker())
		{
		}

		public AtomLayoutPickerToolStripItem(int ctrlWidth) : base(new AtomLayoutPicker(ctrlWidth))
		{
		}

		protected void OnItemSelected(DA.AtomLayoutType layout)
		{
			CloseTopMenu();
			if (ItemSelected != null)
				ItemSelected(layout);
		}

		protected override void OnSubscribeControlEvents(Control control)
		{
			base.OnSubscribeControlEvents(control);
			PickerControl.ItemSelected += new AtomLayoutPicker.ItemSelectedEvent(OnItemSelected);
		}
		protected override void OnUnsubscribeControlEvents(Control control)
		{
			base.OnUnsubscribeControlEvents(control);
			// Removing a freshly created delegate works because delegates to the same method and
			// target compare equal.
			PickerControl.ItemSelected -= new AtomLayoutPicker.ItemSelectedEvent(OnItemSelected);
		}
	}
}
