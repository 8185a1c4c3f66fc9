using System;

namespace ZALRELIN.Device
{
    public interface INoteItem : IMobileItemSync
    {
        INoteAttachmentList Attachments { get; }
        string Title { get; }
        string Author { get; }
        string Content { get; }
        DateTime CreationTime { get; }
        DateTime ModifiedTime { get; }
        string Summary { get; }
        int Id { get; }
    }
}
