using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// The apps whose documents a device holds.
    /// </summary>
    public interface IAppDocumentList : IEnumerable<IAppDocumentItem>
    {
        bool Contains(IAppDocumentItem value);
        void Clear();
        bool Remove(IAppDocumentItem value);
        void RemoveAt(int index);
        IAppDocumentItem this[int index] { get; }
    }
}
