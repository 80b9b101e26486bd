/*
 * Keeps a list of notifications under a lock and raises added, removed and viewed events. Each
 * event carries the changed item, the total count and the unviewed count. AddNotification replaces
 * an earlier entry of the same kind, which keeps at most one software update and one symbol
 * update. It also drops earlier notifications with the same type, title and text. Update
 * notifications are listed first and cannot be dismissed or marked viewed; they are removed only
 * through their own remove methods or when a newer one replaces them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PelteMex.AppManager
{



	public class NotificationQueue
	{

		public event NotificationAddedEventHanadler NotificationAddedEvent;
		public event NotificationRemovedEventHanadler NotificationRemovedEvent;
		public event NotificationViewedEventHanadler NotificationViewedEvent;

		List<NotificationItem> _notifications = new List<NotificationItem>();

		public NotificationQueue()
		{
		}

		public IEnumerable<NotificationItem> GetNotifications()
		{
			NotificationItem upItem = GetUpdateItem();
			NotificationItem symItem = GetSymbolUpdateItem();

			lock( _notifications )
			{
				// Newest first. Then the symbol update item is moved to the front, and the
				// software update item is placed ahead of it. With both present, the order is
				// software update, symbol update, then the rest by age.
				var list = _notifications.OrderByDescending( item => item.CreationTime ).ToList();
				if( symItem != null )
				{
					list.Remove( symItem );
					list.Insert( 0, symItem );
				}

				if( upItem != null )
				{
					list.Remove( upItem );
					list.Insert( 0, upItem );
				}
				return list;
			}
		}


		public int Count
		{
			get
			{
				lock( _notifications )
				{
					return _notifications.Count;
				}
			}
		}

		public void RemoveUpdateNotification()
		{
			NotificationItem item = null;
			lock( _notifications )
			{
				item = GetUpdateItem();
				_notifications.Remove( item );
			}
			if( NotificationRemovedEvent != null )
				NotificationRemovedEvent( item, _notifications.Count, GetUnviewedCount() );
		}

		public void RemoveSymbolUpdateNotification()
		{
			NotificationItem item = null;
			lock( _notifications )
			{
				item = GetSymbolUpdateItem();
				_notifications.Remove( item );
			}
			if( NotificationRemovedEvent != null )
				NotificationRemovedEvent( item, _notifications.Count, GetUnviewedCount() );
		}

		public bool DismissAll()
		{
			lock( _notifications )
			{
				// Iterates over a copy because DismissNotification removes from the list.
				// Re-entering the same lock is allowed for the owning thread.
				foreach( NotificationItem item in _notifications.ToList() )
					if( item.Dismissable )
						DismissNotification( item );
			}
			// Reports true whether or not anything was removed.
			return true;
		}

		public bool DismissNotification( NotificationItem item )
		{
			bool deleted = false;
			lock( _notifications )
			{
				if( item.Dismissable == false )
					return false;

				if( _notifications.Remove( item ) )
					deleted = true;

				if( deleted )
				{
					// The removed event is raised while the lock is still held, so handlers run
					// inside it.
					if( NotificationRemovedEvent != null )
						NotificationRemovedEvent( item, _notifications.Count, GetUnviewedCount() );
					return true;
				}

				return false;
			}
		}

		public int GetUnviewedCount()
		{
			lock( _notifications )
			{
				// Update notifications count as unviewed unless Viewed is set directly, because
				// NotificationViewed ignores them.
				return _notifications.Where( item => item.Viewed == false ).Count();
			}
		}

		public void NotificationViewed( NotificationItem item )
		{
			lock( _notifications )
			{
				// A null or non-dismissable item is left unchanged, and no viewed event is raised.
				if( item == null || item.Dismissable == false )
					return;

				item.Viewed = true;
			}
			if( NotificationViewedEvent != null )
				NotificationViewedEvent( item, _notifications.Count, GetUnviewedCount() );
		}

		public NotificationItem AddNotification( NotificationType type, string title, string text, NotificationEventHanadler handler = null )
		{
			NotificationItem item = null;
			lock( _notifications )
			{
				if( type == NotificationType.SoftwareUpdate || type == NotificationType.SymbolUpdate )
				{
					try
					{
						// Single throws when there are zero matches or several. The catch then
						// swallows the error, so nothing is removed and the new item is still
						// added.
						NotificationItem upItem = _notifications.Where( i => i.Type == type ).Single();
						if( upItem != null )
							_notifications.Remove( upItem );
					}
					catch
					{ }
				}
				else
				{
					// Copied to an array before removing. For example, adding an Information
					// notification "Saved"/"Done" twice leaves only the newer one.
					foreach( NotificationItem i in _notifications.Where( n => n.Type == type && n.Title == title && n.Text == text ).ToArray() )
						_notifications.Remove( i );
				}

				// The queue is passed as owner so the item's Dismiss and SetViewed calls come back
				// here.
				item = new NotificationItem( this, type, title, text, handler );
				_notifications.Add( item );
			}
			if( NotificationAddedEvent != null )
				NotificationAddedEvent( item, _notifications.Count, GetUnviewedCount() );

			return item;
		}

		NotificationItem GetUpdateItem()
		{
			lock( _notifications )
			{
				try
				{
					// Returns null when there is no software update item, and also when there is
					// more than one.
					return _notifications.Where( item => item.Type == NotificationType.SoftwareUpdate ).Single();
				}
				catch( Exception )
				{
					return null;
				}
			}
		}

		NotificationItem GetSymbolUpdateItem()
		{
			lock( _notifications )
			{
				try
				{
					return _notifications.Where( item => item.Type == NotificationType.SymbolUpdate ).Single();
				}
				catch( Exception )
				{
					return null;
				}
			}
		}


	}
}
