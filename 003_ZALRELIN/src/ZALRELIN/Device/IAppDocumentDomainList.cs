using System.Collections;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Defines a list of app document domains.
    /// </summary>
    public interface IAppDocumentDomainList : ICollection, IDataItemList, IMobileListSync, IEnumerable<IAppDocumentDomain>
    {
        /// <summary>
        /// The indexer has no setter, so AddFile is the only member here that adds an entry to the
        /// list.
        /// </summary>
        IAppDocumentDomain AddFile(string domain);
        IAppDocumentDomain Find(string path);
        bool Contains(IAppDocumentDomain value);
        void Clear();
        bool Remove(IAppDocumentDomain value);
        void RemoveAt(int index);

        /// <summary>
        /// Gets the <see cref="IAppDocumentDomain"/> at the specified index.
        /// </summary>
        IAppDocumentDomain this[int index] { get; }
    }
}
