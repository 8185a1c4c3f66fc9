namespace ZALRELIN.Device
{
    public interface IVideoManager : IMobileListSync, IMobileClearAll, IMediaCapacitability
    {
        IVideoFolderList Folders { get; }
        int VideoCount { get; }
    }
}
