namespace CLI
{
    //Remember to include new states both in your 'PlayerState.cs'-file and in the 'CPlayer.h'-file so Unmanaged code and Managed code behaves in the same way!
    public enum PlayerState
    {
        /// <summary>
        /// These values are cast directly from native state numbers, so the order and starting
        /// value must stay as they are.
        /// </summary>
        Closed = 0,     // No session.
        Ready,          // Session was created, ready to open a file. 
        OpenPending,    // Session is opening a file.
        Started,        // Session is playing a file.
        Paused,         // Session is paused.
        Stopped,        // Session is stopped (ready to play).
        /// <summary>
        /// This is the value get_state reports when no native player is held.
        /// </summary>
        Closing         // Application has closed the session, but is waiting for MESessionClosed.
    };
}
