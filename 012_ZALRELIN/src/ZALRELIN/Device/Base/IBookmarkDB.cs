/*
 * Declares a disposable bookmark store contract: existence check, count, record listing, clearing
 * everything and committing changes.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface IBookmarkDB : IDisposable
    {
        bool Exists { get; }
        int GetBookmarksCount();
        IList<BaseBookmarkRecord> GetItems();
        int ClearAll();
        void Commit();
    }
}
