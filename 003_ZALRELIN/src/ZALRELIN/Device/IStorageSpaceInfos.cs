namespace ZALRELIN.Device
{
    public interface IStorageSpaceInfos
    {
        IStorageSpaceInfo Card { get; }
        IStorageSpaceInfo ExternalCard { get; }
        IStorageSpaceInfo Memory { get; }
        SyncState SyncState { get; }
        IAsyncTask Load(SyncCompletedHandler completed, object userState);
    }
}
