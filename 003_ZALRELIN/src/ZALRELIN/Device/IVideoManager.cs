namespace ZALRELIN.Device
{
    public interface IVideoManager
    {
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
        IVideoFolderList Folders { get; }
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
        int VideoCount { get; }
    }
}
