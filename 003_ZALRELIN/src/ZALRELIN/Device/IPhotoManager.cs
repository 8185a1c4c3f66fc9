namespace ZALRELIN.Device
{
    public interface IPhotoManager : IMobileSync, IMobileClearAll, IMediaCapacitability, IFavoriteManager
    {
        IPhotoFolderList Folders { get; }
        int PhotoCount { get; }
        /// <summary>
        /// Tells the manager before a transfer whether its photos are to be cleared; the clearing
        /// itself is a later ClearAll.
        /// </summary>
        void MarkNeedClearAll(bool needClear);
    }
}
