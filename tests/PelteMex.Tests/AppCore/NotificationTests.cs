/*
 * Exercises the notification queue's rules for replacing, ordering and counting items, and the hot
 * key list's lookup by key combination. Every queue event handler records the total count and the
 * unviewed count. The final list of strings therefore shows the queue's state after each change,
 * in order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using PelteMex.AppManager;
using PelteMex.Atom;
using Xunit;

namespace PelteMex.Tests.AppCore
{
	public class NotificationTests
	{
		[Fact]
		public void NotificationsQueueUpdatesFirstAndCountWhatIsUnviewed()
		{
			NotificationQueue queue = new NotificationQueue();
			List<string> events = new List<string>();
			queue.NotificationAddedEvent += (item, count, unviewed) => events.Add("added " + count + "/" + unviewed);
			queue.NotificationRemovedEvent += (item, count, unviewed) => events.Add("removed " + count + "/" + unviewed);
			queue.NotificationViewedEvent += (item, count, unviewed) => events.Add("viewed " + count + "/" + unviewed);

			NotificationItem error = queue.AddNotification(NotificationType.Error, "Save", "Disk full");
			// The identical error replaces the first one, so the count stays at 1 and the first
			// item is no longer in the queue.
			queue.AddNotification(NotificationType.Error, "Save", "Disk full");
			queue.AddNotification(NotificationType.SoftwareUpdate, "Update", "1.0");
			// The 2.0 update replaces the 1.0 one, so the second "added 2/2" event still shows two
			// items.
			NotificationItem update = queue.AddNotification(NotificationType.SoftwareUpdate, "Update", "2.0");
			NotificationItem info = queue.AddNotification(NotificationType.Information, "Hello", "Welcome");

			// a repeated message and an older update are replaced, and the update comes first
			Assert.Equal(3, queue.Count);
			Assert.Same(update, queue.GetNotifications().First());
			Assert.DoesNotContain(error, queue.GetNotifications());

			// Viewing the information item lowers the unviewed count from 3 to 2 while the total
			// stays 3.
			queue.NotificationViewed(info);
			Assert.Equal(2, queue.GetUnviewedCount());
			Assert.True(queue.DismissNotification(info));
			// A second dismissal of the same item returns false and raises no event; the list ends
			// with only two removals.
			Assert.False(queue.DismissNotification(info));
			// Removing the update leaves the error item alone, so the count drops to 1.
			queue.RemoveUpdateNotification();
			Assert.Equal(1, queue.Count);
			Assert.Equal(new[] { "added 1/1", "added 1/1", "added 2/2", "added 2/2", "added 3/3", "viewed 3/2", "removed 2/2", "removed 1/1" }, events);
		}

		[Fact]
		public void HotKeysFindTheirButtonByKeys()
		{
			HotKeyList keys = new HotKeyList
			{
				{ Keys.Z, Keys.Control, SysButton.Undo },
				{ Keys.F5, Keys.None, SysButton.Run },
			};
			Assert.Equal(SysButton.Undo, keys.Find(new KeyEventArgs(Keys.Z | Keys.Control)).SysBtn);
			// The modifiers are part of the match: Z without Control finds no entry.
			Assert.Null(keys.Find(new KeyEventArgs(Keys.Z)));
		}
	}
}
