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
    /// Completion of a request to the device: its sync state, the error code and text of the
    /// reply, and the object it synchronized.
    /// </summary>
    public class SyncCompletedEventArgs : AsyncTaskCompletedEventArgs
    {
        private object syncObject;
        private SyncState state;
        private ActionType action;

        public SyncCompletedEventArgs(object userState, object syncObject, SyncState state, int errorCode, string errorText, ActionType action)
            : base(state == SyncState.Synchronized, state == SyncState.Canceled, errorCode, errorText, userState)
        {
            this.syncObject = syncObject;
            this.state = state;
            this.action = action;
        }

        public object SyncObject
        {
            get { return this.syncObject; }
        }

        public SyncState State
        {
            get { return this.state; }
        }

        public ActionType Action
        {
            get { return this.action; }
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
