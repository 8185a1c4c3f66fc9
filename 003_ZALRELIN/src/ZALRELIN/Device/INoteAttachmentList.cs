using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface INoteAttachmentList : IEnumerable<INoteAttachment>
    {
        int Count { get; }
        void RemoveAt(int index);
        INoteAttachment this[int index] { get; }
    }
}
