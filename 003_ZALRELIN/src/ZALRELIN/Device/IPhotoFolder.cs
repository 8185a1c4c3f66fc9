namespace ZALRELIN.Device
{
    public interface IPhotoFolder
    {
        IPhotoList Items { get; }
        string Path { get; }
        MediaFolderCategory Category { get; }
        object Id { get; }
        void AcceptChanges();
        void RejectChanges();
        string Title { get; }
        DataItemState ItemState { get; }
        IAsyncTask Save(SyncItemCompletedHandler callback, object userState);
    }
}
