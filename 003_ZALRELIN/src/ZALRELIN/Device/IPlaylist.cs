using System;

namespace ZALRELIN.Device
{
    public interface IPlaylist : IObjectIdKeyDataItem, IMobileItemSync
    {
        IPlaylistItems Items { get; }
        object ParentId { get; }
        string Title { get; }
        int PlayOrder { get; }
        bool IsSmart { get; }
        bool IsFolder { get; }
        bool Shuffled { get; }
        bool ShuffleItems { get; }
        byte[] SmartCriteria { get; }
        byte[] SmartInfo { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }
}
