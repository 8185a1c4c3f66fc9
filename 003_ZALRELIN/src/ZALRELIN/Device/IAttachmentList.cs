using System.Collections.Generic;

namespace ZALRELIN.Device
{
    public interface IAttachmentList : IEnumerable<IAttachment>
    {
        int Count { get; }
        void Clear();
        bool Remove(IAttachment value);
        void RemoveAt(int index);
        IAttachment this[int index] { get; }
        IAttachment Add(string title, string fileName, string mimeType, MediaType mediaType);
    }
}
