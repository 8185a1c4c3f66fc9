/*
 * Starts an update that reports completion to a handler with user state.
 */
namespace Tasks {
    public interface IUpdatable {
        IBackgroundTask BeginUpdate(ZALRELIN.Device.SyncCompletedHandler completed, object userState);
    }
}
