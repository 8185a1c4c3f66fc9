/*
 * Starts a synchronization with a completion handler and exposes its status, version and
 * capabilities.
 */
namespace Tasks {
    public interface ISyncSource {
        IBackgroundTask BeginSync(ZALRELIN.Device.SyncCompletedHandler Completed, object userState);
        SyncStatus SyncState { get; }
        int SyncVersion { get; }
        SyncCapabilities Capabilities { get; }
    }
}
