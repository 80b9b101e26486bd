/*
 * Shows a DvMenu as a popup by hosting it in a ToolStripDropDown through a ToolStripControlHost. A
 * sub-menu is built with its parent as owner, and its constructor registers it with that parent,
 * which records the highlighted item that opened it. When the parent's highlight moves to another
 * item, a 750 ms timer starts and its tick closes the sub-menu; moving back to the recorded item
 * stops it. Close shuts any sub-menu first, then the dropdown, then refocuses the owner. The
 * dropdown's Closed event is forwarded through Closed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelteMex.WinControls
{
	public class DvPopupMenu : DvMenu
	{
		public delegate void ClosedEventHandler(object sender, ToolStripDropDownClosedEventArgs e);
		public event ClosedEventHandler Closed;
		protected ToolStripDropDown _popup;
		protected ToolStripControlHost _controlHost;
		protected DvPopupMenu _owner;
		protected DvPopupMenu _subMenu;
		protected int _subMenuIdx;
		protected Timer _subMenuTimer;
		public bool AutoClose
		{
			get { return _popup.AutoClose; }
			set { _popup.AutoClose = value; }
		}
		public DvToolbar Toolbar { get; set; }
		public ToolStripDropDown DropMenu { get { return _popup; } }
		public DvPopupMenu(DvPopupMenu owner)
			: this(owner, true)
		{
		}
		public DvPopupMenu(DvPopupMenu owner, bool autoClose)
		{
			_popup = new ToolStripDropDown();
			_popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
			_popup.AutoClose = autoClose;
			_popup.Margin = new Padding(0);
			_owner = owner;
			if (owner != null)
			{
				// The owner must already be built, since its control host and sub-menu state are
				// used here.
				_popup.OwnerItem = owner._controlHost;
				owner.SetSubMenu(this);
			}
			_controlHost = new ToolStripControlHost(this);
			_controlHost.Margin = new Padding(0);
			this.Visible = false;
			// With AutoSize off, the host keeps the size that Show assigns from the menu.
			_controlHost.AutoSize = false;
			_popup.Items.Add(_controlHost);

			// Construct the _subMenuTimer
			_subMenuTimer = new Timer();
			_subMenuTimer.Interval = 750;
			_subMenuTimer.Tick += new EventHandler(_subMenuTimer_Tick);
		}
		public void Show(Control control, int x, int y)
		{
			this.Show();
			// The menu is made visible first so the host can take its current size before the
			// dropdown opens.
			_controlHost.Size = Size;
			_popup.Show(control, x, y);
			if (this.AutoFocus)
				this.Focus();
		}
		public void Show(int x, int y)
		{
			this.Show();
			_controlHost.Size = Size;
			_popup.Show(x, y);
			if (AutoFocus)
				this.Focus();
		}
		public void Close()
		{
			_subMenuTimer.Stop();
			CloseSubMenu();
			_popup.Close();
			if (_owner != null)
				_owner.Focus();
		}
		public void Clear()
		{
			CloseSubMenu();
			base.Clear();
		}
		/// <summary>
		/// The base location is offset by the dropdown's bounds origin.
		/// </summary>
		public new Point GetSubMenuLocation(int itemIdx)
		{
			Point location = base.GetSubMenuLocation(itemIdx);
			location.X += _popup.Bounds.X;
			location.Y += _popup.Bounds.Y;
			return location;
		}
		/// <summary>
		/// Lets other code forward key and wheel input into this menu's handlers.
		/// </summary>
		public void DoKeyDown(KeyEventArgs e)
		{
			OnKeyDown(e);
		}
		public void DoMouseWheel(MouseEventArgs e)
		{
			OnMouseWheel(e);
		}

        protected void SetSubMenu(DvPopupMenu subMenu)
        {
            _subMenuTimer.Stop();
            _subMenu = subMenu;
            // Remembers which item opened the sub-menu so the highlight can be restored to it.
            _subMenuIdx = _curHilightIdx;
        }
        protected override void OnLostFocus(EventArgs e)
		{
            // When focus leaves, for example into the sub-menu, the highlight returns to the item
            // that owns the sub-menu.
            if (_subMenu != null && _curHilightIdx != _subMenuIdx)
                SetCurItem(_subMenuIdx);
			base.OnLostFocus(e);
		}
		protected override void OnItemChanged(int newItemIdx)
		{
			// While a sub-menu is open, clearing the highlight with a negative index is ignored.
			if (newItemIdx < 0 && _subMenu != null)
				return;
            base.OnItemChanged(newItemIdx);
            if (_curHilightIdx >= 0 && _subMenu != null)
            {
                // Highlighting a different item starts the close timer, and returning to the
                // sub-menu's item cancels it. Focus pulls keyboard input back to this menu.
                if (_curHilightIdx == _subMenuIdx)
                    _subMenuTimer.Stop();
                else
                    _subMenuTimer.Start();
                Focus();
            }
        }
        protected override void DoSelect()
        {
            Close();
            // Choosing an item in a sub-menu also closes its parent.
            if (_owner != null)
                _owner.Close();
        }
        protected override void DoClose()
		{
            Close();
        }
        protected override void DoSubmenuClose()
		{
			// Only a sub-menu closes itself here; a top-level menu ignores the request.
			if (_owner != null)
				Close();
		}
        private void CloseSubMenu()
        {
            if (_subMenu != null)
            {
                _subMenu.Close();
                _subMenu = null;
            }
        }
		void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			if (Closed != null)
				Closed(sender, e);
		}
		void _subMenuTimer_Tick(object sender, EventArgs e)
		{
			CloseSubMenu();
			// Stopping the timer after closing makes the tick act only once per start.
			_subMenuTimer.Stop();
		}
    }
}
