using System;
using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IMedia
    {
        MediaCategoryType Category { get; }
        long Size { get; }
        string Title { get; }
        void RejectChanges();
        MediaType MediaType { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }
}
