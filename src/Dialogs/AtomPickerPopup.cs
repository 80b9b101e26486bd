/*
 * Shows a drop-down list of thumbnails for the interactive child objects of the open pages, one
 * group per page, and reports which object the user picks. InitializeDialog fills the list, and
 * Show or ShowDlg opens it. A mouse-up or Return on the list goes through _list_Selected, which
 * closes the drop-down and then raises Selected. The handler the constructor attaches to Selected
 * stores the pick in _selectedAtom. ShowDlg keeps processing messages until the drop-down is
 * hidden and then returns Ok or Cancel depending on whether a pick was stored.
 */
using System.Windows.Forms;
using System.Drawing;
using System;
using PelteMex.Atom;
using PelteMex.Interfaces;

namespace PelteMex.Dialogs
{
	/// <summary>
	/// A drop-down of thumbnails of the interactive objects on the open pages, grouped by page,
	/// that reports the chosen object. As the system's object picker it waits at the pointer until
	/// an object is chosen or the user clicks away.
	/// </summary>
	public class AtomPickerPopup : IPickAnAtom
	{
		/// <summary>
		/// The image list and every thumbnail bitmap share this size, so each bitmap matches the
		/// slot it is added to.
		/// </summary>
		private const int _img_size = 64;

		protected class PickerListView : ListView
		{
			public delegate void SelectedEventHandler(ListViewItem item);
			public event SelectedEventHandler Selected;

			public void DoMouseWheel(MouseEventArgs e)
			{
				OnMouseWheel(e);
			}
			/// <summary>
			/// Any mouse-up over the list commits the currently selected item, and the base handler
			/// is not called.
			/// </summary>
			protected override void OnMouseUp(MouseEventArgs e)
			{
				SelectCurItem();
			}

			protected override void OnKeyDown(KeyEventArgs e)
			{
				if(e.KeyCode == Keys.Return)
				{
					SelectCurItem();
					e.SuppressKeyPress = true;
				}
				
				base.OnKeyDown(e);
			}

			private void SelectCurItem()
			{
				// Nothing is reported when there are no subscribers or when no item is selected.
				if (Selected == null || SelectedItems.Count <= 0)
					return;

				Selected(SelectedItems[0]);
			}
		}

		private ToolStripDropDown _popup;
		private ToolStripControlHost _controlHost;
		private PickerListView _list;

		public delegate void SelectedEventHandler(Atom.Atom curAtom);
		public delegate void ClosedEventHandler(object sender, ToolStripDropDownClosedEventArgs e);

		public event SelectedEventHandler Selected;
		public event ClosedEventHandler Closed;

		private Atom.Atom _selectedAtom;

		public AtomPickerPopup(AppManager.AppMngr appMngr, Atom.Atom curAtom) : this()
		{
			InitializeDialog(appMngr, curAtom);
		}

		public AtomPickerPopup()
		{
			// This handler is attached first and cannot be detached from outside, so Selected
			// always has at least one subscriber.
			Selected += delegate(Atom.Atom atom) { _selectedAtom = atom; };

			_list = new PickerListView();
			_list.Bounds = new Rectangle(0, 0, 500, 300);
			_list.View = View.LargeIcon;
			
			_list.LargeImageList = new ImageList();
			_list.LargeImageList.ImageSize = new Size(_img_size, _img_size);
			_list.LargeImageList.ColorDepth = ColorDepth.Depth32Bit;
			
			_list.Selected += new PickerListView.SelectedEventHandler(_list_Selected);
		
			_popup = new ToolStripDropDown();
			_popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
			_popup.Margin = new Padding();
		
			_controlHost = new ToolStripControlHost(_list);
			_controlHost.Margin = new Padding();
			_controlHost.AutoSize = false;
			_popup.Items.Add(_controlHost);
		}

		/// <summary>
		/// The argument is cast to AppMngr, so any other type throws. The current atom's page is
		/// added first so its group comes first in the list. Other open pages skip that page so it
		/// does not get a second group. A null curAtom adds every open page in window order.
		/// Calling this again adds more groups without clearing the old ones.
		/// </summary>
		public void InitializeDialog(object appMngrObject, Atom.Atom curAtom)
		{
			AppManager.AppMngr appMngr = (AppManager.AppMngr)appMngrObject;
			Page curPage = null;
			if(curAtom != null)
				curPage = curAtom.PageOf();
			
			AddPageObjects(curPage);
			
			if (appMngr.AppUI.CurrentWindow != null)
			{
				//This creates images for every atom instance on every open page.
				foreach(Page page in appMngr.AppUI.CurrentWindow.MainWindow.GetOpenPages())
				{
					if(page != curPage)
						AddPageObjects(page);
				}
			}
		}

		public void Show(Control control, int x, int y)
		{
			_popup.Show(control, x, y);
			_list.Focus();
		}

		public void Show(int x, int y)
		{
			_popup.Show(x, y);
			_list.Focus();
		}

		public void Close()
		{
			_popup.Close();
		}

		public Atom.Atom SelectedAtom
		{
			get { return _selectedAtom; }
		}

		public DialogReturn ShowDlg()
		{
			// The pick is cleared first so that a choice from an earlier showing cannot turn a
			// click-away into Ok.
			_selectedAtom = null;
			Show(Cursor.Position.X, Cursor.Position.Y);
			// DoEvents keeps the drop-down responsive while the caller waits. Sleep(1) yields the
			// processor between passes. The loop ends when a pick or a click-away hides the
			// drop-down.
			while (_popup.Visible)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(1);
			}
			return _selectedAtom != null ? DialogReturn.Ok : DialogReturn.Cancel;
		}

		public ProductType AppliesToProductType
		{
			get { return ProductType.Atlas; }
		}

		public void Dispose()
		{
			_popup.Dispose();
		}

		private void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
            // Closes made through Close(), such as the one after a pick, do not raise Closed, so a
            // pick raises only Selected.
            if (Closed != null && e.CloseReason != ToolStripDropDownCloseReason.CloseCalled)
                Closed(sender, e);
		}
		
		private void _list_Selected(ListViewItem item)
		{
			if (Selected == null || item == null)
				return;

			// Tag holds the child atom that AddChildren stored for this item.
			Atom.Atom curAtom =  item.Tag as Atom.Atom;

			// Closing before raising Selected hides the drop-down first, which lets ShowDlg's loop
			// finish.
			Close();

			Selected(curAtom);
		}

		private void AddPageObjects(Page page)
		{
			if (page == null)
				return;

			// Numbering continues from the images already in the list. For example, if the first
			// page added images 0 to 2, this page's items start at 3.
			int imgIdx = _list.LargeImageList.Images.Count;
			ListViewGroup group = _list.Groups.Add(page.Name, "Page: " + page.Name);
			
			AddChildren(page, group, ref imgIdx);
		}

		/// <summary>
		/// Adds items depth-first: each child, then its descendants, all in the same page group. A
		/// child that fails the filter is skipped along with its whole subtree. imgIdx advances
		/// once per image added, keeping item indices aligned with the image list.
		/// </summary>
		private void AddChildren(Atom.Atom obj, ListViewGroup group, ref int imgIdx)
		{
			if (!obj.HasChildren)
				return;

			AtomOpen aobj = obj as AtomOpen;
			if (aobj == null || aobj.Children == null)
				return;

			foreach (Atom.Atom child in aobj.Children)
			{
				// Only children whose filtered capability is exactly Interaction are listed.
				if (aobj.FilterChildCapsForScripting(child, Capability.Interaction) != Capability.Interaction)
					continue;

				ListViewItem lvi = new ListViewItem(child.Name, imgIdx, group);
				lvi.Tag = child;

				Bitmap b = CreateThumbnail(child);
				_list.LargeImageList.Images.Add(b);

				_list.Items.Add(lvi);
				
				imgIdx++;	
				
				AddChildren(child, group, ref imgIdx);
			}
		}
		
		private Bitmap CreateThumbnail(Atom.Atom atom)
		{
			// When the atom gives no image, a blank 32-bit bitmap is used instead, so every item
			// still has an image at its index.
			Bitmap b = atom.CreateBitmap(_img_size, _img_size);
			if (b == null)
				b = new Bitmap(_img_size, _img_size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			return b;
		}
	}
}
