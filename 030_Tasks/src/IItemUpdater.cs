/*
 * Starts an update that reports each item's completion through a handler.
 */
namespace Tasks {
    using ZALRELIN.Device;

    public interface IItemUpdater {
        IBackgroundTask BeginUpdate(ZALRELIN.Device.SyncItemCompletedHandler itemCompleted, object userState);
    }
}
