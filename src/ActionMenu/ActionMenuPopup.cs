/*
 * Holds the item record the menus share, and wraps ActionMenu in a ToolStripDropDown so it can
 * open as a popup and chain submenus. A popup built with an owner registers itself through the
 * owner's SetSubMenu, which records the owner's highlighted row as its anchor. While a submenu is
 * open, the owner keeps that row highlighted when the pointer leaves. Moving the owner's highlight
 * to another row starts a 750 ms timer that closes the submenu unless the highlight returns.
 * Selecting an item closes the popup and its direct owner, and the drop-down's Closed event is
 * passed on.
 */
using System;
using System.Drawing;
using System.Windows.Forms;


namespace PelteMex.ActionMenu
{
    /// <summary>
    /// Plain data for one row; the menus read Name, Description, IsSelected and HasMore, and clicks
    /// toggle IsSelected.
    /// </summary>
    public class ActionMenuItem
    {
        public string Name;
        public string Description;
        public object Tag;
        public bool IsSelected;
        public bool IsGroup;
        public bool HasMore;

        public ActionMenuItem(string name, string description, object tag, bool isSelected, bool isGroup, bool hasMore)
        {
            Name = name;
            Description = description;
            Tag = tag;
            IsSelected = isSelected;
            IsGroup = isGroup;
            HasMore = hasMore;
        }
    }

    public class ActionPopupMenu : ActionMenu
    {
        public delegate void ClosedEventHandler(object sender, ToolStripDropDownClosedEventArgs e);

        protected ToolStripDropDown _popup;
        protected ToolStripControlHost _controlHost;

        protected ActionPopupMenu _owner;
        protected ActionPopupMenu _subMenu;
        protected int _subMenuIdx;
        protected Timer _subMenuTimer;

        public event ClosedEventHandler Closed;

        public bool AutoClose
        {
            get { return _popup.AutoClose; }
            set { _popup.AutoClose = value; }
        }

        public ToolStripDropDown DropMenu
        {
            get
            {
                return _popup;
            }
        }

        public ActionPopupMenu(ActionPopupMenu owner,
            Image selectIcon, Image unSelectIcon, Image moreIcon)
            : this(owner, selectIcon, unSelectIcon, moreIcon, true)
        {
        }

        /// <summary>
        /// The owner's host becomes the drop-down's owner item, and the owner is told about this
        /// submenu before this menu's own host exists. The Show call at the end sizes the still
        /// empty menu and makes the control visible inside the host.
        /// </summary>
        public ActionPopupMenu(ActionPopupMenu owner,
            Image selectIcon, Image unSelectIcon, Image moreIcon, bool autoClose)
            : base(selectIcon, unSelectIcon, moreIcon)
        {
            _popup = new ToolStripDropDown();
            _popup.Closed += new ToolStripDropDownClosedEventHandler(_popup_Closed);
            _popup.AutoClose = autoClose;

            _popup.Margin = new Padding(0);

            _owner = owner;
            if (owner != null)
            {
                _popup.OwnerItem = owner._controlHost;
                owner.SetSubMenu(this);
            }

            _controlHost = new ToolStripControlHost(this);
            _controlHost.Margin = new Padding(0);
            _controlHost.AutoSize = false;
            _popup.Items.Add(_controlHost);

            _subMenuTimer = new Timer();
            _subMenuTimer.Interval = 750;
            _subMenuTimer.Tick += new EventHandler(_subMenuTimer_Tick);

            Show();
        }

        /// <summary>
        /// Detaches the handlers; a new delegate for the same method and target removes the earlier
        /// subscription.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (_popup != null)
            {
                _popup.Closed -= new ToolStripDropDownClosedEventHandler(_popup_Closed);
            }
            if (_subMenuTimer != null)
            {
                _subMenuTimer.Tick -= new EventHandler(_subMenuTimer_Tick);
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sizes the menu first, so the host and drop-down open at the menu's computed size.
        /// </summary>
        public void Show(Control control, int x, int y)
        {
            Show();
            // The host takes the menu's size, as it does on its control's resize where Mono's host doesn't.
            _controlHost.Size = Size;

            _popup.Show(control, x, y);
            if (AutoFocus)
            {
                Focus();
            }
        }

        public void Show(int x, int y)
        {
            Show();
            // The host takes the menu's size, as it does on its control's resize where Mono's host doesn't.
            _controlHost.Size = Size;

            _popup.Show(x, y);
            if (AutoFocus)
            {
                Focus();
            }
        }

        /// <summary>
        /// Stops the timer and closes any submenu before the drop-down, then gives focus back to
        /// the owner so keys keep working in the parent menu.
        /// </summary>
        public void Close()
        {
            _subMenuTimer.Stop();
            CloseSubMenu();
            _popup.Close();
            if (_owner != null)
            {
                _owner.Focus();
            }
        }

        public new void Clear()
        {
            // Closes the submenu first, because the row it belongs to is removed by the clear.
            CloseSubMenu();
            base.Clear();
        }

        /// <summary>
        /// Offsets the control-relative point by the drop-down's position, so it lands in the
        /// coordinate space that Show(x, y) takes.
        /// </summary>
        public new Point GetSubMenuLocation(int itemIdx)
        {
            Point pt = base.GetSubMenuLocation(itemIdx);
            pt.X += _popup.Bounds.X;
            pt.Y += _popup.Bounds.Y;
            return pt;
        }

        /// <summary>
        /// Lets other code forward keys and wheel moves to this menu's protected handlers.
        /// </summary>
        public void DoKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }

        public void DoMouseWheel(MouseEventArgs e)
        {
            OnMouseWheel(e);
        }

        protected void SetSubMenu(ActionPopupMenu subMenu)
        {
            _subMenuTimer.Stop();
            _subMenu = subMenu;
            _subMenuIdx = _curHilightIdx;
        }

        protected override void OnLostFocus(EventArgs e)
        {
            // When focus leaves, for example to an open submenu, the anchor row is highlighted
            // again.
            if (_subMenu != null && _curHilightIdx != _subMenuIdx)
            {
                SetCurItem(_subMenuIdx);
            }
            base.OnLostFocus(e);
        }

        protected override void OnItemChanged(int newItemIdx)
        {
            // While a submenu is open, clearing the highlight is ignored, so the pointer can move
            // toward the submenu without losing the anchor row.
            if (newItemIdx < 0 && _subMenu != null)
            {
                return;
            }

            base.OnItemChanged(newItemIdx);

            if (_curHilightIdx >= 0 && _subMenu != null)
            {
                // Returning to the anchor row cancels the pending close; any other row restarts
                // the 750 ms countdown.
                if (_curHilightIdx == _subMenuIdx)
                {
                    _subMenuTimer.Stop();
                }
                else
                {
                    _subMenuTimer.Start();
                }
                Focus();
            }
        }

        /// <summary>
        /// Runs before ItemSelected is raised, so this popup and its direct owner are already
        /// closed when handlers run.
        /// </summary>
        protected override void DoSelect()
        {
            Close();
            if (_owner != null)
            {
                _owner.Close();
            }
        }

        protected override void DoClose()
        {
            Close();
        }

        /// <summary>
        /// Left closes a submenu but never a menu without an owner.
        /// </summary>
        protected override void DoSubmenuClose()
        {
            if (_owner != null)
            {
                Close();
            }
        }

        private void CloseSubMenu()
        {
            if (_subMenu != null)
            {
                _subMenu.Close();
                _subMenu = null;
            }
        }

        #region Events

        private void _popup_Closed(object sender, ToolStripDropDownClosedEventArgs e)
        {
            if (Closed != null)
            {
                Closed(sender, e);
            }
        }

        /// <summary>
        /// Closes the submenu once the highlight has stayed off its anchor row for a full interval,
        /// then stops so it fires only once.
        /// </summary>
        void _subMenuTimer_Tick(object sender, EventArgs e)
        {
            CloseSubMenu();
            _subMenuTimer.Stop();
        }

        #endregion
    }
}
