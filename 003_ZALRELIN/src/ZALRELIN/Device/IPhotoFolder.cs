namespace ZALRELIN.Device
{
    public interface IPhotoFolder : IObjectIdKeyDataItem, IMobileItemSync
    {
        IPhotoList Items { get; }
        string Path { get; }
        MediaFolderCategory Category { get; }
        void AcceptChanges();
        void RejectChanges();
        string Title { get; }
        DataItemState ItemState { get; }
    }
}
