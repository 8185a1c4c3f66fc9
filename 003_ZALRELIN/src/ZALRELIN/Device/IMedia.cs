using System;
using System.Collections;
using System.Drawing;
using System.IO;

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
