namespace PelteMex.AppManager
{
	/// <summary>
	/// Numeric values are explicit, so keep them stable wherever they are stored or compared as
	/// ints.
	/// </summary>
	public enum QueryResult
	{
		No		= 0,
		Yes		= 1,
		Cancel	= 2
	}

	public enum PrintType
	{
		Actual	= 0,
		Scale	= 1,
		Center	= 2
	}

	/// <summary>
	/// Result of a design operation step; NewOp hands control to a spawned operation.
	/// </summary>
	public enum OpResult
	{
		Continue	= 0,
		Done		= 1,
		Cancel		= 2,
		NewOp		= 3,
		DoneEdit	= 4,
		// The op goes on and nothing is to be done: what every op's input handlers answer while it
		// runs, under the name DesignMode.HandleOpResult reads.
		NoResult	= Continue
	}

	public enum OpCancelReason
	{
		ToolChange			= 0,
		EscapePressed		= 1,
		DragDropCanceled	= 2,
		NewOpSpawned		= 3,
		PageChanged			= 4,
		ModeChanged			= 5,
		ObjectInvalid		= 6,
		Done				= 7
	}

	public enum NotificationType
	{
		Error			= 1,
		Information		= 2,
		SoftwareUpdate	= 3,
		SymbolUpdate	= 4,
		Info			= Information,
		Critical		= Error
	}

	/// <summary>
	/// These handler names keep their existing spelling, so callers bind to them exactly as
	/// written.
	/// </summary>
	public delegate void NotificationEventHanadler(NotificationItem item);
	/// <summary>
	/// Counts are the totals after the change, including how many remain unviewed.
	/// </summary>
	public delegate void NotificationAddedEventHanadler(NotificationItem item, int notificationCount, int unviewedNotificationCount);
	public delegate void NotificationRemovedEventHanadler(NotificationItem item, int notificationCount, int unviewedNotificationCount);
	public delegate void NotificationViewedEventHanadler(NotificationItem item, int notificationCount, int unviewedNotificationCount);
}
