using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

namespace ZALRELIN.Device
{
    public interface INoteAttachmentList : IEnumerable<INoteAttachment>
    {
        int Count { get; }
        void RemoveAt(int index);
        INoteAttachment this[int index] { get; }
    }
}
