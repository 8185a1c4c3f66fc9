using System;
using System.Drawing;

namespace ZALRELIN.Device
{
    public interface IAttachment
    {
        long Size { get; }
        int Id { get; }
        DateTime AddedTime { get; }
        DateTime ModifiedTime { get; }
        string Title { get; }
        string MimeType { get; }
        string FileName { get; }
        MediaType MediaType { get; }
    }
}
