namespace ZALRELIN.Device
{
    public interface IMusicManager
    {
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler callback, object userState);
        IAudioList Musics { get; }
        IAsyncTask ClearAll(SyncCompletedHandler callback, object userState);
        MobileSyncMethods SupportSyncMethods { get; }
        IPlaylists Playlists { get; }
        string[] SupportFileExtensions { get; }
        IEncodeParams EncodeParams { get; }
    }
}
