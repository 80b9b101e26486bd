/*
 * Provides toolbar buttons that share one hover tooltip, plus split and drop-down variants whose
 * popup menu is built from SymEdDropdownItem data. Opening the drop-down rebuilds the menu from
 * the stored items. Picking an entry copies its image, text and tag onto the button, marks the
 * button checked and remembers the entry. Later clicks then run that entry's Selected handler
 * instead of the button's own Click. The drop-down variant keeps its own face when entries are
 * picked, and ResetButton restores its defaults.
 */
using System;
using System.Windows.Forms;
using PelteMex.WinControls;
using System.Drawing.Imaging;
using System.Drawing;

namespace SymbolEditor
{
    public class SymEdToolbarButton : DvToolbarButton
    {
        /// <summary>
        /// One tooltip serves every button, so showing it for one button replaces the tip of any
        /// other.
        /// </summary>
        static ToolTip _toolbarTooltip = new ToolTip();

        public bool ToolTipOnRight { get; set; }

        /// <summary>
        /// Short form that creates a plain push button.
        /// </summary>
        public SymEdToolbarButton(string text, Image image,
            int width, int height, int imageW, int imageH,
            object tag, EventHandler selected)
            : this(DvToolbarButtonType.PUSH_BUTTON, text, image,
                width, height, imageW, imageH,
                tag, selected)
        { 
        }

        public SymEdToolbarButton(DvToolbarButtonType type, string text, Image image,
            int width, int height, int imageW, int imageH,
            object tag, EventHandler selected)
            : base(type, text, image, width, height, imageW, imageH)
        {
            Tag = tag;
            if (selected != null)
                this.Click += selected;
        }

        /// <summary>
        /// When ToolTipOnRight is set, the tip appears to the right of the whole toolbar; otherwise
        /// it appears just below the toolbar at this button's x. It hides itself after 3000 ms.
        /// </summary>
        public override void OnMouseEnter(int x, int y)
        {
            base.OnMouseEnter(x, y);
            DvToolbar b = GetToolbar();
            if (b == null)
                return;
            Point pt;
            if (ToolTipOnRight)
                pt = new Point(b.BoundingBox.Right + 5, b.BoundingBox.Y);
            else
            {
                pt = GetPos(true);
                pt.X += b.BoundingBox.X;
                pt.Y = b.BoundingBox.Y + b.BoundingBox.Height + 3;
            }

            _toolbarTooltip.Show(_text, b.ControlHost.WinControl, pt, 3000);
            // A draggable button shows the move cursor while hovered, and OnMouseLeave restores
            // the default cursor.
            if (CanDrag)
                b.ControlHost.Cursor = WinControl.MoveArrowCursor;
        }

        public override void OnMouseLeave()
        {
            base.OnMouseLeave();
            
            DvToolbar b = GetToolbar();
            if (b == null)
                return;
            _toolbarTooltip.Hide(b.ControlHost.WinControl);
            if (CanDrag)
                b.ControlHost.Cursor = Cursors.Default;
        }
    }

    public class SymEdToolbarSplitButton : SymEdToolbarButton
    {
        DvPopupMenu _popupMenu;
        SymEdDropdownItem[] _dropdownItems;
        /// <summary>
        /// The entry picked last; while it has a Selected handler, clicks go to that handler rather
        /// than to the button's Click.
        /// </summary>
        DvMenuItem _curDropdownItem;

        public SymEdToolbarSplitButton(string text, Image image,
            int width, int height, int imageW, int imageH,
            object tag, EventHandler selected)
            : base(DvToolbarButtonType.SPLIT_BUTTON, text, image,
                width, height, imageW, imageH,
                tag, selected)
        {
        }

        public void SetDropdownItems(SymEdDropdownItem[] dropdownItems)
        {
            _dropdownItems = dropdownItems;
        }

        /// <summary>
        /// Builds a fresh menu item from the stored entry and selects it; an empty list or an index
        /// out of range does nothing.
        /// </summary>
        public void SelectIdx(int idx, bool doClickEvent)
        {
            if (_dropdownItems == null || _dropdownItems.Length == 0)
                return;
            if (idx < 0 || idx >= _dropdownItems.Length)
                return;
            SymEdMenuItem item = new SymEdMenuItem(_dropdownItems[idx].Text,
                _dropdownItems[idx].Image,
                _dropdownItems[idx].Tag,
                _dropdownItems[idx].Selected,
                DvMenuItemType.BUTTON);
            SelectItem(item, doClickEvent);
        }

        /// <summary>
        /// Tags are compared with object ==, which is reference equality, so a boxed value type
        /// matches only the same box. Selecting through this method never fires a click.
        /// </summary>
        public bool SelectItem(object tag)
        {
            // return true if we had an item with tag
            if (_dropdownItems == null || _dropdownItems.Length == 0)
                return false;
            int i;
            for (i = 0; i < _dropdownItems.Length; i++)
            {
                if (_dropdownItems[i].Tag == tag)
                {
                    SelectIdx(i, false);
                    return true;
                }
            }
            return false;
        }

        protected override void OnDropDownOpening()
        {
            base.OnDropDownOpening();
            ShowPopupMenu();
        }

        protected override void OnClick()
        {
            DoClick(true);
        }

        void ShowPopupMenu()
        {
            if (_dropdownItems == null || _dropdownItems.Length == 0)
                return;
            // The popup is created once and reused. Clear empties it before each rebuild, so items
            // set through SetDropdownItems show on the next open.
            if (_popupMenu == null)
            {
                _popupMenu = new DvPopupMenu(null);
                _popupMenu.BackColor = SystemColors.Control;
            }
            _popupMenu.Clear();

            bool first = false;
            foreach (SymEdDropdownItem dItem in _dropdownItems)
            {
                SymEdMenuItem item = new SymEdMenuItem(dItem.Text,
                    dItem.Image,
                    dItem.Tag,
                    dItem.Selected,
                    DvMenuItemType.BUTTON);
                // The row height of the menu is taken from the first item only.
                if (!first)
                {
                    _popupMenu.ItemHeight = item.LineHeight;
                    first = true;
                }
                item.CanDrag = dItem.CanDrag;
                _popupMenu.Add(item);
            }
            
            // Show the menu
            DvToolbar toolbar = GetToolbar();
            if (toolbar == null)
                return;
            _popupMenu.Toolbar = toolbar;
            toolbar.FinishClick(MouseButtons.Left, true);

            // Handlers are added on each show and removed in _popupMenu_Closed, so they do not
            // pile up across openings. Removal works because delegates for the same method and
            // target are equal.
            _popupMenu.ItemSelected += new DvMenu.ItemSelectedEventHandler(_popupMenu_ItemSelected);
            _popupMenu.Closed += new DvPopupMenu.ClosedEventHandler(_popupMenu_Closed);
            Point pt = GetDropMenuScreenPos();
            _popupMenu.Show(pt.X, pt.Y);
        }

        void _popupMenu_Closed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
        {
            _popupMenu.ItemSelected -= new DvMenu.ItemSelectedEventHandler(_popupMenu_ItemSelected);
            _popupMenu.Closed -= new DvPopupMenu.ClosedEventHandler(_popupMenu_Closed);
        }

        void _popupMenu_ItemSelected(DvMenuItem item, int itemIdx)
        {
            SelectItem(item, true);
        }

        /// <summary>
        /// With doItemClick false, SelectItem can record a new entry without running its handler.
        /// When the current entry has no handler, the button's own Click runs either way.
        /// </summary>
        private void DoClick(bool doItemClick)
        {
            if (_curDropdownItem != null && _curDropdownItem.HasSelectedHandler)
            {
                if (doItemClick)
                    _curDropdownItem.OnSelected();
            }
            else
                base.OnClick();
        }

        /// <summary>
        /// Updates the button face from the chosen item. When click is set, it routes through
        /// DoClick(false), which fires the button's Click only if the item has no Selected handler.
        /// </summary>
        protected virtual void SelectItem(DvMenuItem item, bool click)
        {
            if (item == null)
                return;
            Image = item.Image;
            Text = item.Text;
            SymEdMenuItem menu = item as SymEdMenuItem;
            if (menu != null)
                Tag = menu.Tag;
            Checked = true;
            Invalidate();
            _curDropdownItem = item;
            if (click)
                DoClick(false);     
        }
    }

    public class SymEdToolbarDropDownButton : SymEdToolbarSplitButton
    {
        Image defaultImage;
        string defaultText;
        object defaultTag;

        public SymEdToolbarDropDownButton(string text, Image image,
            int width, int height, int imageW, int imageH,
            object tag, EventHandler selected)
            : base(text, image, width, height, imageW, imageH,
                tag, selected)
        {
            defaultImage = image;
            defaultText = text;
            defaultTag = tag;
        }

        /// <summary>
        /// Restores the face saved by the constructor and clears the checked state.
        /// </summary>
        public void ResetButton()
        {
            Text = defaultText;
            Image = defaultImage;
            Checked = false;
            Tag = defaultTag;
        }

        /// <summary>
        /// Empty override, so picking from the menu or calling SelectIdx or SelectItem leaves text,
        /// image, tag and checked state unchanged. Because no entry is ever recorded, clicks always
        /// go to the button's own Click.
        /// </summary>
        protected override void SelectItem(DvMenuItem item, bool click)
        {
            // do nothing
        }

    }

}
