using System;

namespace ZALRELIN.Device
{
    public interface IBookmark
    {
        int Id { get; }
        string Title { get; }
        int ParentId { get; }
        string Url { get; }
        int ChildrenCount { get; }
        BookmarkType Type { get; }
        string SyncId { get; }
    }
}
