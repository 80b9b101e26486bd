/*
 * Holds one notification that belongs to a NotificationQueue: its type, title, text, creation
 * time, viewed flag and an optional action handler. Software and symbol update notifications are
 * not dismissable. For them, Dismiss and SetViewed do nothing, and they only forward to the owning
 * queue for other types.
 */
using System;
namespace PelteMex.AppManager
{
    public class NotificationItem
    {

        NotificationQueue _owner;

        NotificationType _type = NotificationType.Information;
        DateTime _creationTime = DateTime.Now;

        public NotificationItem(NotificationQueue owner, NotificationType type, string title, string text, NotificationEventHanadler handler = null)
        {
            _type = type;
            _owner = owner;
            _creationTime = DateTime.Now;
            this.Title = title;
            this.Text = text;
            this.Viewed = false;
            // The handler is optional. Without one, FireNotificationAction has no effect.
            if (handler != null)
                NotificationActionEvent += handler;
        }

        event NotificationEventHanadler NotificationActionEvent;

        public NotificationType Type
        {
            get { return _type; }
        }

        public bool Dismissable
        {
            get
            {
                // Update notifications must stay visible, so both update types report false here.
                // The queue checks the same rule again.
                return this.Type != NotificationType.SoftwareUpdate && Type != NotificationType.SymbolUpdate;
            }
        }

        public void FireNotificationAction()
        {
            // Passes the item itself to each subscribed handler, and does nothing when there are
            // none.
            if (NotificationActionEvent != null)
                NotificationActionEvent(this);
        }

        public string Title { get; set; }
        public string Text { get; set; }
        public DateTime CreationTime { get { return _creationTime; } }
        public bool Viewed { get; set; }
        public object Tag { get; set; }
        public NotificationQueue Owner { get { return _owner; } }

        /// <summary>
        /// Does nothing when there is no owner. The queue performs the removal and raises its
        /// removed event.
        /// </summary>
        internal void Dismiss()
        {
            if (Owner != null && Dismissable == true)
            {
                Owner.DismissNotification(this);
            }
        }

        internal void SetViewed()
        {
            if (Owner != null && Dismissable == true)
            {
                Owner.NotificationViewed(this);
            }
        }
    }
}
