namespace PelteMex.LWData
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.Security;

    /// <summary>
    /// Logging class for PelteMex Xpress
    /// </summary>
    public static class LogManager
    {
        /// <summary>
        /// The application log
        /// </summary>
        private static readonly string LOGNAME = "PelteMex";

        /// <summary>
        /// The application source
        /// </summary>
        private static readonly string SOURCE = "PelteMex Xpress";

        private static EventLog _EventLog;

        private static object _EventLogSync = new object();

        /// <summary>
        /// The PelteMex Xpress event log
        /// </summary>
        private static EventLog Log
        {
            // Double-checked lock, so only one thread creates the source and the log. If either
            // step throws SecurityException, _EventLog stays null, callers fall back to the
            // console, and the next access tries again.
            get
            {
                if ( _EventLog == null )
                {
                    lock ( _EventLogSync )
                    {
                        if ( _EventLog == null )
                        {
                            try
                            {
                                // Creating an event source needs rights to change the registry, so
                                // a process without them lands in the SecurityException handler.
                                if ( !EventLog.SourceExists( SOURCE ) )
                                    EventLog.CreateEventSource( SOURCE, LOGNAME );

                                _EventLog = new EventLog( LOGNAME, ".", SOURCE );
                                // MaximumKilobytes is in kilobytes: 10 * 1024 = 10240 KB, which is
                                // 10 MB.
                                _EventLog.MaximumKilobytes = 10 * 1024; // 10 Megs
                                // Once the log is full, older entries are overwritten rather than
                                // new writes failing.
                                _EventLog.ModifyOverflowPolicy( OverflowAction.OverwriteAsNeeded, 7 );
                            }
                            catch ( SecurityException e )
                            {
                                Console.WriteLine( e.Message );
                            }
                            catch ( NotSupportedException e )
                            {
                                // Mono's event log cannot cap its size or set the overflow
                                // policy; entries are still written to it.
                                Console.WriteLine( e.Message );
                            }
                        }
                    }
                }

                return _EventLog;
            }
        }

        /// <summary>
        /// Messages for the log
        /// </summary>
        private enum MessageType
        {
            /// <summary>
            /// These numbers are written as event IDs, so tools that filter the log depend on them.
            /// Keep them stable.
            /// </summary>
            Error_General = 101,
            Warning_General = 102,
            Informational_General = 103
        }

        /// <summary>
        /// Categories for the log
        /// </summary>
        private enum Category
        {
            /// <summary>
            /// Written as the event category number, cast to short by LogEvent.
            /// </summary>
            Hardware = 1,
            Software = 2
        }

        /// <summary>
        /// Generates a log event
        /// </summary>
        /// <param name="message">Text of the message</param>
        /// <param name="type">Text description of type</param>
        /// <param name="msgType">Message type</param>
        /// <param name="category">Category for the message</param>
        private static void LogEvent(
            string message,
            EventLogEntryType type,
            MessageType msgType,
            Category category )
        {
            // If the event log could not be opened, the message goes to the console instead, so
            // logging never needs the log to exist.
            if ( Log != null )
                Log.WriteEntry( message, type, (int)msgType, (short)category );
            else
                Console.WriteLine( message );
        }

        /// <summary>
        /// Logs a hardware error
        /// </summary>
        /// <param name="message">message text</param>
        public static void LogHardwareError( string message )
        {
            LogEvent(
                message,
                EventLogEntryType.Error,
                MessageType.Error_General,
                Category.Hardware );
        }

        /// <summary>
        /// Logs a hardware informational message
        /// </summary>
        /// <param name="message">message text</param>
        public static void LogHardwareInformational( string message )
        {
            LogEvent(
                message,
                EventLogEntryType.Information,
                MessageType.Informational_General,
                Category.Hardware );
        }

        /// <summary>
        /// Logs a hardware warning
        /// </summary>
        /// <param name="message">message text</param>
        public static void LogHardwareWarning( string message )
        {
            LogEvent(
                message,
                EventLogEntryType.Warning,
                MessageType.Warning_General,
                Category.Hardware );
        }

        /// <summary>
        /// Logs a software error
        /// </summary>
        /// <param name="message">message text</param>
        public static void LogSoftwareError( string message )
        {
            LogEvent(
                message,
                EventLogEntryType.Error,
                MessageType.Error_General,
                Category.Software );
        }

        /// <summary>
        /// Logs a software informational message
        /// </summary>
        /// <param name="message">message text</param>
        public static void LogSoftwareInformational( string message )
        {
            LogEvent(
                message,
                EventLogEntryType.Information,
                MessageType.Informational_General,
                Category.Software );
        }

        /// <summary>
        /// Logs a software warning
        /// </summary>
        /// <param name="message">message text</param>
        public static void LogSoftwareWarning( string message )
        {
            LogEvent(
                message,
                EventLogEntryType.Warning,
                MessageType.Warning_General,
                Category.Software );
        }

        /// <summary>
        /// Returns a read-only list of events from this log
        /// </summary>
        /// <param name="maxEntries">maximum number of events to return</param>
        /// <returns>list of events</returns>
        public static ReadOnlyCollection<LogEntry> GetEvents( int maxEntries )
        {
            List<LogEntry> events = new List<LogEntry>( );

            try
            {
                // Copies all entries first, then reads the copy from the end. Entries are stored
                // oldest first, so the last index is the newest.
                EventLogEntry[] eventLogEntries = new EventLogEntry[Log.Entries.Count];
                Log.Entries.CopyTo( eventLogEntries, 0 );

                // Caps the count at what exists. With 50 entries and maxEntries 10, indices 49
                // down to 40 are returned. Zero or a negative count returns nothing.
                if ( maxEntries > eventLogEntries.Length )
                    maxEntries = eventLogEntries.Length;

                // Return in reverse order so most recent comes first

                for ( int i = eventLogEntries.Length - 1; i >= eventLogEntries.Length - maxEntries; i-- )
                    events.Add( new LogEntry( eventLogEntries[i] ) );
            }
            catch ( Exception e )
            {
                // Any failure, including a null Log when the log could not be opened, yields
                // whatever was collected so far. It does not throw.
                Console.WriteLine(
                    "LogManager.GetEvents(): Failed to read event log. Error was: {0}", e.ToString( ) );
            }

            return new ReadOnlyCollection<LogEntry>( events );
        }
    }

    /// <summary>
    /// Structure for log entries
    /// </summary>
    public struct LogEntry
    {
        /// <summary>
        /// The creation date/time of the entry
        /// </summary>
        public DateTime Date;

        /// <summary>
        /// The type of the event entry
        /// </summary>
        public string EventType;

        /// <summary>
        /// The actual log message
        /// </summary>
        public string Message;

        /// <summary>
        /// Constructor that uses the event log information
        /// </summary>
        /// <param name="entry">event log entry</param>
        internal LogEntry( EventLogEntry entry )
        {
            // Copies the values out, so callers get plain data that stays readable after the event
            // log object is gone.
            Date = entry.TimeGenerated;
            Message = entry.Message;
            EventType = entry.EntryType.ToString( );
        }
    }
}
