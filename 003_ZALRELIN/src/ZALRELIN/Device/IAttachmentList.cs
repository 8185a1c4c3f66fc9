using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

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
