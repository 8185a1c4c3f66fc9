namespace ZALRELIN.Device
{
    public interface IVideoFolder
    {
        IVideoList Items { get; }
        string Path { get; }
        void AcceptChanges();
        void RejectChanges();
        MediaFolderCategory Category { get; }
        string Title { get; }
        DataItemState ItemState { get; }
        IAsyncTask Save(SyncItemCompletedHandler callback, object userState);
    }
}
