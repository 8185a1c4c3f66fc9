/*
 * Resumes an interrupted operation from a given item and exposes reset and last-item queries.
 */
namespace Tasks {
    public interface IResumable {
        bool CanResume();
        void Reset();
        IBackgroundTask BeginResume(int fromItem, ZALRELIN.Device.SyncCompletedHandler completed, object userState);
        bool IsInterrupted { get; }
        int LastItem { get; }
    }
}
