namespace ZALRELIN.Tasks
{
    using System;
    using AndroidConnection;

    /// <summary>
    /// The state a reply from the device-side service leaves a sync in.
    /// </summary>
    public enum SyncState
    {
        New,
        Synchronized,
        Canceled,
        Timeout,
        SynchronizeError
    }

    /// <summary>
    /// What a synchronized item was asked to do.
    /// </summary>
    public enum ActionType
    {
        Unknown
    }

    /// <summary>
    /// Completion of a request to the device: its sync state and the error code and text of the
    /// reply.
    /// </summary>
    public class SyncCompletedEventArgs : AsyncTaskCompletedEventArgs
    {
        private SyncState state;

        public SyncCompletedEventArgs(object userState, object syncObject, SyncState state, int errorCode, string errorText, ActionType action)
            : base(state == SyncState.Synchronized, state == SyncState.Canceled, errorCode, errorText, userState)
        {
            this.state = state;
        }

        public SyncState State
        {
            get { return this.state; }
        }
    }

    public class SyncItemCompletedEventArgs : SyncCompletedEventArgs
    {
        public SyncItemCompletedEventArgs(object userState, object syncObject, SyncState state, int errorCode, string errorText, ActionType action)
            : base(userState, syncObject, state, errorCode, errorText, action)
        {
        }
    }
}
