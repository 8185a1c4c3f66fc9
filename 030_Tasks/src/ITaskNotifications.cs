/*
 * COM-visible dual interface raising two events: progress changes through a progress-changed
 * handler and completion through a sync-completed handler.
 */
namespace Tasks {
    using System;
    using System.Runtime.InteropServices;
    using ZALRELIN.Device;
    using System.ComponentModel;

    [Guid("B10C901B-5FE1-4156-B67B-16F57AC0E296"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITaskNotifications {
        event ProgressChangedEventHandler TaskProgressChanged;
        event SyncCompletedHandler TaskCompleted;
    }
}
