namespace ZALRELIN.Device
{
    public interface IPhotoManager
    {
        IPhotoFolderList Folders { get; }
        int PhotoCount { get; }
    }
}
