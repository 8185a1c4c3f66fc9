using System;
using System.Collections.Generic;
using System.Data.SQLite;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Call log store contract. Only UpdateCallItem takes a country code alongside the item.
    /// </summary>
    public interface ICallLogDB : IDisposable
    {
        /// <summary>
        /// Whether the DB file is present.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Call records count in iPhone
        /// </summary>
        int GetCallCount();

        /// <summary>
        /// Call records in iPhone
        /// </summary>
        IList<BaseCalllogRecord> GetItems();

        /// <summary>
        /// Update an item
        /// </summary>
        int UpdateCallItem(ICallItem item, String countryCode);

        int ClearAll();
        void Commit();
    }
}
