/*
 * Synchronized content whose update start also reports each item's completion through a separate
 * handler.
 */
namespace Tasks {
    using ZALRELIN.Device;

    public interface IItemUpdatable : ISynchronizedContent, ISyncSource, IUpdatable {
        IBackgroundTask BeginUpdate(ZALRELIN.Device.SyncCompletedHandler Completed, SyncItemCompletedHandler ItemCompleted, object userState);
    }
}
