/*
 * Describes drop-down entries and provides toolbar buttons and menu items tied to a DesignTool.
 * ToolDropdownItem holds the data for one entry. CustomToolbarSplitButton keeps an array of them
 * and turns each into a CustomMenuItem through an overridable factory whenever its drop-down
 * opens. On a pick it copies the item's image, text and tool onto itself, so later clicks act on
 * that item. CustomToolbarButton adds tooltips, a drag cursor and drag objects that switch the
 * atlas's active tool, and CustomToolbarNotificationMenuItem draws a fixed-width entry whose
 * close-mark box from the last draw serves close hit tests.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using PelteMex.WinControls;
using PelteMex.AppManager;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// Plain data for one drop-down entry; the split button reads these fields each time it builds
	/// its popup, so changes to them appear on the next opening.
	/// </summary>
	public class ToolDropdownItem
	{
        public string Text;
		public Image Image;
		public bool CanDrag;
		public DesignTool Tool;
		public EventHandler Selected;

		/// <summary>
		/// Entry driven by a Selected handler, with no tool and dragging off.
		/// </summary>
		public ToolDropdownItem(string text, Image image, EventHandler selected)
			: this(text, image, false, null)
		{
			this.Selected = selected;
		}

		/// <summary>
		/// Entry tied to a tool; dragging stays off and no Selected handler is set.
		/// </summary>
		public ToolDropdownItem(string text, Image image, DesignTool tool)
			: this(text, image, false, tool)
		{
		}

		/// <summary>
		/// Leaves Selected null; only the handler overload assigns it.
		/// </summary>
		public ToolDropdownItem(string text, Image image, bool canDrag, DesignTool tool)
		{
            Text = text;
			Image = image;
			CanDrag = canDrag;
			Tool = tool;
		}
	}
    
	/// <summary>
    /// Represents a toolbar button for various tools.
    /// </summary>
	public class CustomToolbarButton : DvToolbarButton
	{
		/// <summary>
		/// Static, so a single tooltip is shared by all buttons of this class and its subclasses.
		/// </summary>
		static ToolTip _toolbarTooltip = new ToolTip();

		protected IProjectAtlas _atlas;
		// tool for this toolbar button
		protected DesignTool _tool;

		public DesignTool Tool { get { return _tool; } }

		/// <summary>
		/// Toolbar button with text.
		/// </summary>
		/// <param name="text">Button's text.</param>
		/// <param name="image">Button's image.</param>
		/// <param name="width">Button's width.</param>
		/// <param name="height">Button's height.</param>
		/// <param name="imageW">Button's image's width.</param>
		/// <param name="imageH">Button's image's height.</param>
		/// <param name="tool">Tool for this button.</param>
		public CustomToolbarButton(IProjectAtlas atlas, string text, Image image, int width, int height,
									 int imageW, int imageH, DesignTool tool)
									: this(atlas, DvToolbarButtonType.Normal, text, image, width, height, imageW, imageH, tool)
		{
		}

		/// <summary>
		/// Toolbar button with passable type.
		/// </summary>
		/// <param name="type">Button's type.</param>
		/// <param name="text">Button's text.</param>
		/// <param name="image">Button's image.</param>
		/// <param name="width">Button's width.</param>
		/// <param name="height">Button's height.</param>
		/// <param name="imageW">Button's image's width.</param>
		/// <param name="imageH">Button's image's height.</param>
		/// <param name="tool">Tool for this button.</param>
		public CustomToolbarButton(IProjectAtlas atlas, DvToolbarButtonType type, string text, Image image, int width, int height,
									 int imageW, int imageH, DesignTool tool)
			: this(atlas, type, text, image, width, height, imageW, imageH, tool, true)
		{
		}

		/// <summary>
		/// Toolbar button with passable type.
		/// </summary>
		/// <param name="type">Button's type.</param>
		/// <param name="text">Button's text.</param>
		/// <param name="image">Button's image.</param>
		/// <param name="width">Button's width.</param>
		/// <param name="height">Button's height.</param>
		/// <param name="imageW">Button's image's width.</param>
		/// <param name="imageH">Button's image's height.</param>
		/// <param name="tool">Tool for this button.</param>
        /// <param name="hasBorders">Toolbar button border determines.</param>
		public CustomToolbarButton(IProjectAtlas atlas, DvToolbarButtonType type, string text, Image image, int width, int height,
									 int imageW, int imageH, DesignTool tool,bool hasBorders)
			: base(type, text, image, width, height, imageW, imageH, hasBorders)
		{
			_atlas = atlas;
			// The tool is stored both in _tool and in Tag; GetDragObject falls back to Tag when
			// _tool is null.
			this.Tag = _tool = tool;
		}

		public override Image GetDragImage()
		{
            return null;
		}

		/// <summary>
		/// With a tool, switches the atlas to that tool's type before returning the type as the
		/// drag payload; without one, returns Tag instead.
		/// </summary>
		public override object GetDragObject()
		{
			if (_tool != null)
			{
				_atlas.SetTool(_tool.Type);
				return _tool.Type;
			}
			else
				return this.Tag;
		}


        /// <summary>
        /// Chooses where OnMouseEnter places the tooltip: beside the toolbar's right edge rather
        /// than below this button.
        /// </summary>
        public bool ToolTipOnRight { get; set; }

        public override void OnMouseEnter(int x, int y)
        {
            base.OnMouseEnter(x, y);

            DvToolbar toolbar = this.GetToolbar();
            if (toolbar == null)
                return;

            Point pos;

            // Example: for a toolbar at X=100, Y=20 and 30 high, the right-hand tooltip goes at
            // the toolbar's right edge plus 5 with Y=20; otherwise at this button's X plus 100 and
            // Y=20+30+3=53.
            if (this.ToolTipOnRight)
            {
                pos = new Point(toolbar.BoundingBox.Right + 5, toolbar.BoundingBox.Y);                
            }
            else
            {
                pos = GetPos(true);
                pos.X += toolbar.BoundingBox.X;
                pos.Y = toolbar.BoundingBox.Y + toolbar.BoundingBox.Height + 3;                
            }
            // Shows the button text for 3000 ms, positioned relative to the toolbar's hosting
            // Windows control.
            _toolbarTooltip.Show(this._text, toolbar.ControlHost.WinControl, pos, 3000);

            // Draggable buttons show the move cursor while hovered; OnMouseLeave restores the
            // default cursor.
            if (this.CanDrag)
                toolbar.ControlHost.Cursor = WinControl.MoveArrowCursor;
        }

        public override void OnMouseLeave()
        {
            base.OnMouseLeave();

            DvToolbar toolbar = this.GetToolbar();
            if (toolbar == null)
                return;

            // Hides the shared tooltip on the same control it was shown on.
            _toolbarTooltip.Hide(toolbar.ControlHost.WinControl);

            if (this.CanDrag)
                toolbar.ControlHost.Cursor = System.Windows.Forms.Cursors.Default;
        }
    }

	/// <summary>
	/// Represents a toolbar split button.
	/// </summary>
	public class CustomToolbarSplitButton : CustomToolbarButton
	{

		/// <summary>
		/// Toolbar split down button with text.
		/// </summary>
		/// <param name="text">Button's text.</param>
		/// <param name="image">Button's image.</param>
		/// <param name="width">Button's width.</param>
		/// <param name="height">Button's height.</param>
		/// <param name="imageW">Button's image's width.</param>
		/// <param name="imageH">Button's image's height.</param>
		/// <param name="tool">Tool for this button.</param>
		public CustomToolbarSplitButton(IProjectAtlas atlas, string text, Image image, int width, int height, 
										int imageW, int imageH, DesignTool tool)
											: this(atlas, DvToolbarButtonType.SplitDown, text, image, width, height, imageW, imageH, tool, true)
		{
		}

		/// <summary>
		/// Toolbar split button with passable type.
		/// </summary>
		/// <param name="type">Button's type.</param>
		/// <param name="text">Button's text.</param>
		/// <param name="image">Button's image.</param>
		/// <param name="width">Button's width.</param>
		/// <param name="height">Button's height.</param>
		/// <param name="imageW">Button's image's width.</param>
		/// <param name="imageH">Button's image's height.</param>
		/// <param name="tool">Tool for this button.</param>
		/// <param name="hasBorders">Toolbar button border determines.</param>
		public CustomToolbarSplitButton(IProjectAtlas atlas, DvToolbarButtonType type, string text, Image image, int width, int height,
										int imageW, int imageH, DesignTool tool, bool hasBorders)
											: base(atlas, type, text, image, width, height, imageW, imageH, tool, hasBorders)
		{
		}

		/// <summary>
		/// Factory method used when selecting an item, so subclasses can create proper
		///  types.
		/// </summary>
		protected virtual CustomMenuItem customMenuItemFactory(IProjectAtlas atlas, string text, Image image,
											   DesignTool tool, EventHandler selected)
			{
			// Split-down buttons produce Toolbar-style items and every other type gets
			// DropDown-style items. Both SelectIdx and ShowPopupMenu create their items here, so
			// an override changes the item type in both places.
			if (_type == DvToolbarButtonType.SplitDown)
				return new CustomMenuItem(atlas, text, image, tool, selected, DvMenuItemType.Toolbar);
			else
				return new CustomMenuItem(atlas, text, image, tool, selected, DvMenuItemType.DropDown);
			}

		/// <summary>
		/// Created on the first opening and reused afterwards, being cleared and refilled each
		/// time.
		/// </summary>
		DvPopupMenu _popupMenu;
		ToolDropdownItem[] _dropdownItems;
		/// <summary>
		/// Item chosen last; DoClick checks it to decide between the item's Selected handler and
		/// the button's own click.
		/// </summary>
		DvMenuItem _curDropdownItem;

		/// <summary>
		/// Stores the array reference as given; a null or empty array makes the drop-down,
		/// SelectIdx and SelectItem do nothing.
		/// </summary>
		public void SetDropdownItems(ToolDropdownItem[] dropdownItems)
		{
			_dropdownItems = dropdownItems;
		}

		public void SelectIdx(int idx, bool doClickEvent)
		{
			if ((_dropdownItems == null) || (_dropdownItems.Length == 0))
			{
				return;
			}
			if ((idx < 0) || (idx >= _dropdownItems.Length))
			{
				return;
			}
			// Builds a fresh menu item from the descriptor instead of taking one from the popup,
			// so selection works before the popup has ever been shown.
			CustomMenuItem item =
				customMenuItemFactory(this._atlas,
				_dropdownItems[idx].Text,
				_dropdownItems[idx].Image,
				_dropdownItems[idx].Tool,
				_dropdownItems[idx].Selected);

			this.SelectItem(item, doClickEvent);			
		}

		/// <summary>
		/// Compares by reference against each descriptor's tool and selects the first match without
		/// running a click. Entries without a tool are skipped, so a null argument never matches
		/// and returns false.
		/// </summary>
		public bool SelectItem(DesignTool tool)
		{
			if ((_dropdownItems == null) || (_dropdownItems.Length == 0))
			{
				return false;
			}
			for (int i = 0; i < _dropdownItems.Length; i++)
			{
				if ((_dropdownItems[i].Tool != null) &&
					(_dropdownItems[i].Tool == tool))
				{
					this.SelectIdx(i, false);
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

		/// <summary>
		/// A click on the button body passes true, so the current item's Selected handler runs when
		/// it has one.
		/// </summary>
		protected override void OnClick()
		{
			DoClick(true);
		}

		private void ShowPopupMenu()
		{
			if ((_dropdownItems == null) || (_dropdownItems.Length == 0))
			{
				return;
			}

			if (_popupMenu == null)
			{
				_popupMenu = new DvPopupMenu(null);
				if (_type == DvToolbarButtonType.SplitDown)
					_popupMenu.BackColor = System.Drawing.SystemColors.Window;
				else
					_popupMenu.BackColor = System.Drawing.SystemColors.Control;
			}
			_popupMenu.Clear();
			bool gotHeight = false;
			foreach (ToolDropdownItem dropdownItem in _dropdownItems)
			{
				CustomMenuItem menuItem =
					customMenuItemFactory(_atlas, dropdownItem.Text, dropdownItem.Image, dropdownItem.Tool, dropdownItem.Selected);
				// The first item's line height becomes the row height for the whole popup.
				if (!gotHeight)
				{
					_popupMenu.ItemHeight = menuItem.LineHeight;
					gotHeight = true;
				}
				menuItem.CanDrag = dropdownItem.CanDrag;
				_popupMenu.Add(menuItem);
			}

			DvToolbar toolbar = this.GetToolbar();
			// Without a toolbar the popup is filled but not shown.
			if (toolbar == null)
				return;
			_popupMenu.Toolbar = toolbar;
			toolbar.FinishClick(MouseButtons.Left, true);
			// Handlers are attached on every showing and detached in _popupMenu_Closed, so they do
			// not pile up on the reused popup.
			_popupMenu.ItemSelected += new DvMenu.ItemSelectedEventHandler(_popupMenu_ItemSelected);
			_popupMenu.Closed += new PelteMex.WinControls.DvPopupMenu.ClosedEventHandler(_popupMenu_Closed);

			Point pos = this.GetDropMenuScreenPos();
			_popupMenu.Show(pos.X, pos.Y);
		}

		void _popupMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			// Removing with new delegates works because delegates to the same method and target
			// compare equal.
			_popupMenu.ItemSelected -= new DvMenu.ItemSelectedEventHandler(_popupMenu_ItemSelected);
			_popupMenu.Closed -= new DvPopupMenu.ClosedEventHandler(_popupMenu_Closed);
		}

		void _popupMenu_ItemSelected(DvMenuItem item, int itemIdx)
		{
			this.SelectItem(item, true);
		}

		/// <summary>
		/// If the current item has a Selected handler, that handler takes the place of the button's
		/// own click: it runs only when doItemClick is true, and with false nothing happens.
		/// Otherwise the base click runs either way. Example: a popup pick of an item with a
		/// handler calls DoClick(false) and does nothing; a later button click calls the handler.
		/// </summary>
		private void DoClick(bool doItemClick)
		{
			if ((_curDropdownItem != null) && _curDropdownItem.HasSelectedHandler)
			{
				if (doItemClick)
				{
					_curDropdownItem.OnSelected();
				}
				return;
			}
			else
			{
				base.OnClick();
			}
		}

		/// <summary>
		/// Makes the button show the chosen item: its image, text and checked state, and its tool
		/// when it is a CustomMenuItem (other item types leave _tool as it was); then repaints and
		/// records the item for DoClick.
		/// </summary>
		private void SelectItem(DvMenuItem item, bool click)
		{
			if (item == null)
			{
				return;
			}
			this.Image = item.Image;
			this.Text = item.Text;
			CustomMenuItem tbi = item as CustomMenuItem;
			if (tbi != null)
			{
				_tool = tbi.Tool;
			}
			this.Checked = true;
			this.Invalidate();
			_curDropdownItem = item;
			if (click)
				DoClick(false);
		}

	}

	/// <summary>
	/// Represents an individual custom menu item.
	/// </summary>
	public class CustomToolbarNotificationMenuItem : CustomMenuItem
	{
		public string Title { get; set; }
		private NotificationItem _notificationItem;
		public NotificationItem NotificationItem { get { return _notificationItem; } }

		public bool HighlightClose { get; internal set; }
		/// <summary>
		/// Close-mark box from the most recent OnDraw; it is zero-sized until the first draw, so
		/// DoCloseHitTest returns false before then.
		/// </summary>
		private Rectangle CloseBtnRect = new Rectangle(0, 0, 0, 0) ;

		/// <summary>
		/// Constructor used to create a custom menu item that allows dragging.
		/// </summary>
		/// <param name="text">Menu item's text label.</param>
		/// <param name="image">Menu item's image.</param>
		/// <param name="tool">Tool for this menu item.</param>
		/// <param name="selected">Selected event handler.</param>
		public CustomToolbarNotificationMenuItem(
			IProjectAtlas atlas,
			NotificationItem notificationItem,
			string title,
			string text,
			Image image,
			DesignTool tool,
			EventHandler selected,
			DvMenuItemType type)
			: base(atlas, text, image, tool, selected, type)
		{
            Title = title;            
			_notificationItem = notificationItem;
		}

		/// <summary>
		/// Fixed width regardless of text length, unlike CustomMenuItem's measured width.
		/// </summary>
		public override int GetWidth(Graphics g)
		{
			return 350;
		}     
		
		   
		public override void OnDraw(Graphics g, Rectangle rect, bool curItem)
		{
			if (curItem)
				g.FillRectangle(new SolidBrush(Color.FromArgb(255, 216, 230, 242)), rect);

			if (this.Image != null)
			{
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

				g.DrawImage(
					this.Image,
					new Rectangle(rect.X + this.Margin, rect.Y + base.Margin, this.ImageSize, this.ImageSize),
					new Rectangle(0, 0, this.Image.Width, this.Image.Height),
					GraphicsUnit.Pixel);
			}
            // The title sits right of the image on the first row; the text block starts below the
            // image and fills the remaining height minus margins.
            Rectangle titleRect = new Rectangle(this.Margin + base.ImageSize + this.Margin, rect.Y + this.Margin, rect.Width - 4 * this.Margin + base.ImageSize + 15, base.ImageSize);
            Rectangle textRect = new Rectangle(rect.X + this.Margin, rect.Y + base.ImageSize + 2*this.Margin, rect.Width - 2*this.Margin, rect.Height - base.ImageSize - 3*this.Margin);
            // A 10x10 box placed 15 px in from the item's width and 14 px below its top; for
            // example width 350 and Y 0 give (335, 14).
            CloseBtnRect = new Rectangle(rect.Width - 15, rect.Y + 14, 10, 10);
            Font smallHeaderFont = new Font("Gilroy", 10, FontStyle.Bold);
            
            WinControl.DrawText(g, Title, titleRect, smallHeaderFont,
                                    Color.FromArgb(255, 31, 45, 57),
                                    TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);

            if (NotificationItem != null && NotificationItem.Dismissable)
            {
                // When the close mark is highlighted, the box is filled dark and a white x is
                // drawn 2 px higher; the black x below is then drawn a further 2 px up, and the
                // stored box keeps these shifts for hit tests.
                if (curItem && HighlightClose)
                {
                    g.FillRectangle(new SolidBrush(Color.FromArgb(255, 31, 45, 57)), CloseBtnRect);
                    CloseBtnRect.Y -= 2;
                    WinControl.DrawText(g, "x", CloseBtnRect, smallHeaderFont,
                        Color.White,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

                }
                CloseBtnRect.Y-=2;
                WinControl.DrawText(g, "x", CloseBtnRect, smallHeaderFont,
                        Color.Black,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

            }
         

            WinControl.DrawTextWrap(g, Text, textRect, SystemFonts.MenuFont, SystemColors.MenuText);
           

            // Separator line inset 10 px at each side, 2 px above the item's bottom.
            g.DrawLine(new Pen(Color.Gray, 1), rect.Left + 10,  rect.Bottom - 2, rect.Right - 10 , rect.Bottom - 2);

            // Every draw marks the notification as viewed.
            if (_notificationItem != null)
                _notificationItem.SetViewed();
		}

        public void FireNotificationItemSelectionEvent()
        {
            if (_notificationItem != null)
                _notificationItem.FireNotificationAction();
        }

        /// <summary>
        /// Tests the point against the box kept from the last draw, including any upward shifts
        /// made while drawing.
        /// </summary>
        internal bool DoCloseHitTest(MouseEventArgs e)
        {            
            if (this.CloseBtnRect.Contains(e.Location))
                return true;

            return false;
        }
    }
}
