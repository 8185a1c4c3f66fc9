using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The document files of one app.
    /// </summary>
    public interface IAppDocumentFileList : IEnumerable<IAppDocumentFile>
    {
        bool Contains(IAppDocumentFile value);
        void Clear();
        bool Remove(IAppDocumentFile value);
        void RemoveAt(int index);
        IAppDocumentFile this[int index] { get; }
    }
}
