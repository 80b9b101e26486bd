using System.Collections.Generic;

namespace PelteMex.Atom
{
    /// <summary>Queue item for the event processing queue that holds
    /// the information needed to process/set props/actions on a screen</summary>
    public class EventQueueItem
    {
        // the timer or atom event that has requested processing
        public ScriptEvent Event;
        // the settings to handle - these are types and value settings
        public EventObjectSetting[] Settings;

        /// <summary>
        /// Neither argument is validated or copied; the queue item keeps the given references as
        /// they are.
        /// </summary>
        public EventQueueItem(ScriptEvent atomEvent, EventObjectSetting[] settings)
        {
            Event = atomEvent;
            Settings = settings;
        }
    }
}
