using System;
using System.Collections.Generic;
using System.Drawing;
using PelteMex.WinControls;
using PelteMex.AppManager;
using System.Windows.Forms;

namespace PelteMex.CoreDialogs
{
	/// <summary>
	/// A special toolbar button that shows the notification state and can display
	/// a popup menu of the current notifications.
	/// </summary>
	public class CustomToolbarNotificationButton : CustomToolbarButton
	{
		/// <summary>
		/// Created on first open and reused afterwards; stays null until the menu is shown, so
		/// every use checks for null.
		/// </summary>
		private DVNotificationMenu _popupMenu;
		public Image WarningImage;
		public Image InformationImage;
		public Image SoftwareUpdateImage;
		public Image EmptyNotificationImage;
		public Image HasNotificationImage;
		public Image HasNotificationsCountImage;
		public int NotificationCount;
		public int UnviewedNotificationCount;

		/// <summary>
		/// Fires every 600000 ms (10 minutes) on a thread-pool thread, so its handler only reports
		/// through updateIcon instead of touching the control directly.
		/// </summary>
		System.Timers.Timer ReNotificationTimer = new System.Timers.Timer(600000); // 10 mins.

		// We use an IProgress based approach to eliminate a common app crash that has to do with adding
		// notifications from different threads (QueueMessage means that the message is pumped via the
		// main Window message loop and ensure's the add's all happening on the main thread).
		IProgress<CustomToolbarNotificationButton> updateIcon = new Progress<CustomToolbarNotificationButton>((p) => p.UpdateNotificationState());
		// The same for the open menu's list, which is drawn and enumerated on the main thread.
		IProgress<NotificationItem> removeMenuItem;

		/// <summary>
		/// The three null checks guard the event hookups only; the count lines below dereference
		/// atlas.AppMngr unconditionally, so a null atlas still fails here.
		/// </summary>
		public CustomToolbarNotificationButton(IProjectAtlas atlas, string text, Image emptyNotificationImage, Image hasNotificationsImage, Image hasNotificationsCountImage, int width, int height, int imageW, int imageH)
			: base(atlas, DvToolbarButtonType.Toggle, text, emptyNotificationImage, width, height, imageW, imageH, null, false)
		{
			if (atlas != null && atlas.AppMngr != null)
				atlas.AppMngr.NotificationMngr.NotificationRemovedEvent += new NotificationRemovedEventHanadler(NotificationMngr_NotificationRemovedEvent);
			if (atlas != null && atlas.AppMngr != null)
				atlas.AppMngr.NotificationMngr.NotificationAddedEvent += new NotificationAddedEventHanadler(NotificationMngr_NotificationAddedEvent);
			if (atlas != null && atlas.AppMngr != null)
				atlas.AppMngr.NotificationMngr.NotificationViewedEvent += new NotificationViewedEventHanadler(NotificationMngr_NotificationViewedEvent);

			removeMenuItem = new Progress<NotificationItem>(item => _popupMenu.RemoveItem(item));
			ReNotificationTimer.Elapsed += new System.Timers.ElapsedEventHandler(ReNotificationTimer_Elapsed);
			ReNotificationTimer.Start();

			EmptyNotificationImage = emptyNotificationImage;
			HasNotificationImage = hasNotificationsImage;
			HasNotificationsCountImage = hasNotificationsCountImage;
			_hasBorder = false;
			// Seeds the counts from the manager so the first icon is right before any notification
			// event arrives.
			NotificationCount = atlas.AppMngr.NotificationMngr.Count;
			UnviewedNotificationCount = atlas.AppMngr.NotificationMngr.GetUnviewedCount();
			UpdateNotificationState();
		}

		/// <summary>
		/// Returns null for any NotificationType not listed, and ShowPopupMenu dereferences the
		/// result without a check, so a new type needs a case here.
		/// </summary>
		private CustomMenuItem CreateNotificationItem(NotificationItem item)
		{
			switch (item.Type)
			{
				case NotificationType.Error:
					return new CustomToolbarNotificationMenuItem(_atlas, item, item.Title, item.Text, WarningImage, null, null, DvMenuItemType.Toggle);
				case NotificationType.Information:
					return new CustomToolbarNotificationMenuItem(_atlas, item, item.Title, item.Text, InformationImage, null, null, DvMenuItemType.Toggle);
				case NotificationType.SoftwareUpdate:
					return new CustomToolbarNotificationMenuItem(_atlas, item, item.Title, item.Text, SoftwareUpdateImage, null, null, DvMenuItemType.Toggle);
				// Symbol updates reuse the software update image.
				case NotificationType.SymbolUpdate:
					return new CustomToolbarNotificationMenuItem(_atlas, item, item.Title, item.Text, SoftwareUpdateImage, null, null, DvMenuItemType.Toggle);
			}
			return null;
		}
		public override void Draw(Graphics g, Rectangle rect)
		{
			if (_hotState)
				g.FillRectangle(new SolidBrush(Color.FromArgb(0xFF, 0xB3, 0xD7, 0xF3)), rect);
			else
				g.FillRectangle(new SolidBrush(Color.FromArgb(0xFF, 0x20, 0x2E, 0x39)), rect);

			base.Draw(g, rect);

			// Draws top, left and right borders but not the bottom, so the button reads as joined
			// to the open menu below it.
			if (_popupMenu != null && _popupMenu.Visible)
			{
				g.DrawLine(SystemPens.ActiveBorder, rect.Left, rect.Top, rect.Right, rect.Top);
				g.DrawLine(SystemPens.ActiveBorder, rect.Left, rect.Top, rect.Left, rect.Bottom);
				g.DrawLine(SystemPens.ActiveBorder, rect.Right, rect.Top, rect.Right, rect.Bottom);
			}

			// A 10x10 badge placed 27 px in from the right edge and 7 px down, e.g. rect 0..40
			// wide gives x 13..23.
			Rectangle NotificationCountRect = new Rectangle(rect.Right - 27, rect.Top + 7, 10, 10);
			Font NotificationCountFont = new Font("Gilroy", 8, FontStyle.Regular);

			// A total of 100 or more shows "..." even when every notification has been viewed;
			// otherwise the badge shows only the unviewed count and nothing when it is zero.
			if (this.NotificationCount >= 100)
				WinControl.DrawText(g, "...", NotificationCountRect, NotificationCountFont, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
			else if (UnviewedNotificationCount > 0)
				WinControl.DrawText(g, UnviewedNotificationCount.ToString(), NotificationCountRect, NotificationCountFont, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);
		}
		protected virtual CustomMenuItem customMenuItemFactory(IProjectAtlas atlas, string text, Image image, DesignTool tool,
															   EventHandler selected)
		{
			return null;
		}
		private void ReNotificationTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			if (_atlas != null && _atlas.AppMngr != null)
				updateIcon.Report(this);
		}
		private void NotificationMngr_NotificationRemovedEvent(NotificationItem item, int notificationCount, int unviewedNotificationCount)
		{
			if (_popupMenu != null && item != null)
				removeMenuItem.Report(item);

			NotificationCount = notificationCount;
			UnviewedNotificationCount = unviewedNotificationCount;
			// The counts come from the event arguments rather than being re-read, and the removal
			// and the redraw are marshalled through removeMenuItem and updateIcon because these
			// events may be raised from other threads.
			updateIcon.Report(this);
		}
		private void NotificationMngr_NotificationAddedEvent(NotificationItem item, int notificationCount, int unviewedNotificationCount)
		{
			NotificationCount = notificationCount;
			UnviewedNotificationCount = unviewedNotificationCount;
			updateIcon.Report(this);
		}
		private void NotificationMngr_NotificationViewedEvent(NotificationItem item, int notificationCount, int unviewedNotificationCount)
		{
			NotificationCount = notificationCount;
			// Only redraws when the unviewed count actually changes; the total is stored without a
			// redraw.
			if (UnviewedNotificationCount != unviewedNotificationCount)
			{
				UnviewedNotificationCount = unviewedNotificationCount;
				updateIcon.Report(this);
			}
		}
		private void UpdateNotificationState()
		{
			if (UnviewedNotificationCount == 0 && NotificationCount > 0)
				Image = HasNotificationImage;
			else if (UnviewedNotificationCount > 0 && NotificationCount > 0)
				Image = HasNotificationsCountImage;
			else
				Image = EmptyNotificationImage;

			// Closes an open pop-up once the manager holds no notifications, for example after
			// Dismiss All.
			if (_atlas.AppMngr.NotificationMngr.Count == 0 && _popupMenu != null && _popupMenu.Visible)
				_popupMenu.Close();

			Invalidate();
		}
		protected override void OnDropDownOpening()
		{
			base.OnDropDownOpening();

			// Pop open our own custom menu rather than the default drop down.
			ShowPopupMenu();
		}
		protected override void OnClick()
		{
			DoClick(true);
		}
		#region private methods...
		private void ShowPopupMenu()
		{
			if (_popupMenu == null)
			{
				// create the menu the first time it's requested.
				_popupMenu = new DVNotificationMenu(null);

				_popupMenu.ItemHeight = DVNotificationMenu.ITEM_HEIGHT;

				if (_type == DvToolbarButtonType.CheckBox)
					_popupMenu.BackColor = SystemColors.Window;
				else
					_popupMenu.BackColor = SystemColors.Control;
			}
			// Rebuilt from the manager on every open so it matches the current notifications.
			_popupMenu.Clear();

			bool firstitem = false;

			// Nothing is shown when there are no notifications; the cleared menu stays hidden.
			if (_atlas.AppMngr.NotificationMngr.Count == 0)
				return;

			foreach (NotificationItem item in _atlas.AppMngr.NotificationMngr.GetNotifications())
			{
				CustomMenuItem menuItem = CreateNotificationItem(item);

				if (!firstitem)
				{
					_popupMenu.ItemHeight = DVNotificationMenu.ITEM_HEIGHT;
					firstitem = true;
				}
				menuItem.CanDrag = false;
				_popupMenu.Add(menuItem);
			}

			DvToolbar tb = GetToolbar();
			if (tb == null)
				return;

			// we must set the menu's toolbar property to be the toolbar that owns this menu
			// or else we will get odd menubar button visuals.  The toolbar is allocated here
			// because of the way the button may be unparented by a host that switches toolbars.
			// _toolbar is always the current toolbar though.
			_popupMenu.Toolbar = tb;

			// because this method can get called from the Draw() method and the Draw method will be drawing
			// the toolbar, at this point lets finish that up since we are about to be displaying a whole
			// different tool bar.(must use true here otherwise the context color may not be correct)
			tb.FinishClick(MouseButtons.Left, true);

			// Attached on every open and detached in _popupMenu_Closed, so each open/close pair
			// keeps exactly one subscription.
			_popupMenu.ItemSelected += new DvMenu.ItemSelectedEventHandler(_popupMenu_ItemSelected);
			_popupMenu.Closed += new DvPopupMenu.ClosedEventHandler(_popupMenu_Closed);

			// calculate where to place the menu.
			Point displayPos = GetDropMenuScreenPos();

			// pop up the menu.
			_popupMenu.Visible = true;

			// Shifts the menu 310 px left of the drop position so it opens leftward from the
			// button.
			_popupMenu.Show(displayPos.X - 310, displayPos.Y);

			_popupMenu.BringToFront();

			Invalidate();
		}

		private void _popupMenu_Closed(object sender, ToolStripDropDownClosedEventArgs e)
		{
			_popupMenu.ItemSelected -= new DvMenu.ItemSelectedEventHandler(_popupMenu_ItemSelected);
			_popupMenu.Closed -= new DvPopupMenu.ClosedEventHandler(_popupMenu_Closed);

			Invalidate();
		}

		private void _popupMenu_ItemSelected(DvMenuItem item, int itemIdx)
		{
			SelectItem(item, true);
		}

		private void DoClick(bool doItemClick)
		{
			// Every click only opens the pop-up; doItemClick is not read.
			OnDropDownOpening();
		}

		private void SelectItem(DvMenuItem item, bool click)
		{
			if (item == null)
				return;
			CustomToolbarNotificationMenuItem notificationItem = item as CustomToolbarNotificationMenuItem;
			if (notificationItem != null)
				notificationItem.FireNotificationItemSelectionEvent();

			// Selecting an item reopens the pop-up through DoClick, which rebuilds it.
			if (click)
				DoClick(false);
		}
		#endregion
	}
	/// <summary>
	/// A special popup menu that displays the current notifications with a "Dismiss All" area.
	/// </summary>
	public class DVNotificationMenu : DvPopupMenu
	{
		public const int MENU_HEIGHT = 440;
		public const int MENU_WIDTH = 350;
		public const int ITEM_HEIGHT = 100;
		public const int DISMISS_HEIGHT = 40;
		private bool _dismissHovered = false;
		private Rectangle DismissAllRect;
		
		public DVNotificationMenu(DvPopupMenu owner)
			: base(owner)
		{
			// allow menu to grow up to MENU_HEIGHT in size
			this.MaximumSize = new Size(MENU_WIDTH, MENU_HEIGHT);
			// Bounds here are the initial ones; RecalcSize recomputes this strip once the menu has
			// its real size.
			this.DismissAllRect = new Rectangle(this.Bounds.Left, this.Bounds.Bottom - DISMISS_HEIGHT + 5, this.Bounds.Width, DISMISS_HEIGHT);
		}
		public DVNotificationMenu(DvPopupMenu owner, bool autoClose)
			: base(owner, autoClose)
		{
			this.MaximumSize = new Size(MENU_WIDTH, MENU_HEIGHT);
			this.DismissAllRect = new Rectangle(this.Bounds.Left, this.Bounds.Bottom - DISMISS_HEIGHT + 5, this.Bounds.Width, DISMISS_HEIGHT);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Moves outside the menu's client area are ignored and never reach the base handler.
			if (!this.ClientRectangle.Contains(e.Location))
				return;

			int dir, inset, arrowh;
			DvMenuItem item = ItemHitTest(e.X, e.Y, out dir, out inset, out arrowh);

			// Invalidates on every move so hover changes on the Dismiss All strip and close
			// buttons repaint.
			if (this.DismissAllRect.Contains(e.Location))
			{
				_dismissHovered = true;
				this.Invalidate();
			}
			else
			{
				_dismissHovered = false;
				this.Invalidate();
			}

			if (item != null)
			{
				CustomToolbarNotificationMenuItem notificationItem = item as CustomToolbarNotificationMenuItem;
				if (notificationItem != null)
				{
					if (notificationItem.DoCloseHitTest(e))
						notificationItem.HighlightClose = true;
					else
						notificationItem.HighlightClose = false;
					this.Invalidate();
				}
			}

			base.OnMouseMove(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			if (!this.ClientRectangle.Contains(e.Location))
				return;

			int dir, inset, arrowh;
			DvMenuItem item = ItemHitTest(e.X, e.Y, out dir, out inset, out arrowh);

			// Dismiss All takes the click before any item hit test, so an item overlapping the
			// strip is not clicked.
			if (this.DismissAllRect.Contains(e.Location))
			{
				this.DismissAll();
				return;
			}

			if (item != null)
			{
				CustomToolbarNotificationMenuItem notificationItem = item as CustomToolbarNotificationMenuItem;
				// A click on an item's close area dismisses that notification and is not passed on
				// as a selection.
				if (notificationItem != null && notificationItem.DoCloseHitTest(e))
				{
					notificationItem.NotificationItem.Dismiss();
					return;
				}
			}

			base.OnMouseUp(e);
		}
		private void DismissAll()
		{
			// Iterates a copy because each Dismiss can raise the removal event, which removes the
			// item from _items. The cast assumes every item is a notification item.
			foreach (DvMenuItem item in _items.ToArray())
				((CustomToolbarNotificationMenuItem)item).NotificationItem.Dismiss();
		}
		protected override void RecalcSize()
		{
			base.RecalcSize();
			// Adds DISMISS_HEIGHT below the item area for the Dismiss All strip, and the double
			// buffer is resized to match.
			this.Size = new Size(this.Size.Width, this.Size.Height + DISMISS_HEIGHT);
			// In the menu's own coordinates, where it is drawn and clicked (its bounds in the drop-down move as the host lays it out).
			this.DismissAllRect = new Rectangle(this.ClientRectangle.Left, this.ClientRectangle.Bottom - DISMISS_HEIGHT + 5, this.ClientRectangle.Width, DISMISS_HEIGHT);
			_dblBuf.Resize(this.Size);
		}
		/// <summary>
		/// Called from the core draw mechanism to create the custom popup menu.
		/// </summary>
		/// <param name="g"></param>
		protected override void OnDrawItems(Graphics g)
		{

			Rectangle r = new Rectangle(this.Padding.Left, this.Padding.Top, _itemWidth, _itemHeight);

			for (int i = _topItemIdx; i < _items.Count; i++)
			{
				_items[i].OnDraw(g, r, i == _curHilightIdx);
				r.Y += _itemHeight;
				// Stops once an item would start inside the bottom DISMISS_HEIGHT pixels, so items
				// never draw over the strip.
				if (r.Y > this.Height - DISMISS_HEIGHT)
					break;	//out of space so we are done
			}
		}

		internal void RemoveItem(NotificationItem item)
		{
			foreach (DvMenuItem menuItem in _items)
			{
				CustomToolbarNotificationMenuItem notificationItem = menuItem as CustomToolbarNotificationMenuItem;
				if (notificationItem != null && notificationItem.NotificationItem == item)
				{
					// Returns right after removing, so the foreach never continues over the
					// changed list; only the first match is removed.
					_items.Remove(menuItem);
					MaybeResize(); //do size check
					Invalidate();
					return;
				}
			}
		}
		protected override void OnDraw(Graphics g)
		{
			base.OnDraw(g);
			g.DrawRectangle(new Pen(SystemBrushes.ActiveBorder), this.DismissAllRect);
			g.FillRectangle(new SolidBrush(Color.FromArgb(0xFF, 0x1F, 0x2D, 0x39)), this.DismissAllRect);
			Font DismissAllFont = new Font("Gilroy", 14, FontStyle.Bold);
			PelteMex.WinControls.WinControl.DrawText(g, "Dismiss All", this.DismissAllRect, DismissAllFont, Color.White, TextFormatFlags.HorizontalCenter | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter);

		}
		public override void SelectItem(int itemIdx)
		{
			itemIdx = ValidateItemIdx(itemIdx);
			if (itemIdx < 0)
				return;

			DvMenuItem item = _items[itemIdx];

			if (item == null)
				return;
			CustomToolbarNotificationMenuItem notificationItem = item as CustomToolbarNotificationMenuItem;
			if (notificationItem != null)
				notificationItem.FireNotificationItemSelectionEvent();
		}
	}
}
