/*
 * Adds a sync start taking a mode, a direction and a start position.
 */
namespace Tasks {
    public interface IDirectionalSyncSource : ISyncSource {
        IBackgroundTask BeginSync(SyncMode mode, SyncDirection direction, int start, ZALRELIN.Device.SyncCompletedHandler completed, object userState);
    }
}
