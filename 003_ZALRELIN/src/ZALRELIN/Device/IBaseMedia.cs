using System;
using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IBaseMedia
    {
        string Title { get; set; }
        MediaType MediaType { get; }
        long Size { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
    }
}
