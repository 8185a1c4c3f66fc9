using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using ZALRELIN.Tasks;
using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackup;
using ZALRELIN.Device.Bookmarks;

namespace ZALRELIN.Device
{
    /// <summary>
    ///  A list of bookmarks of a device backup
    /// </summary>
    class ItunesBookmarkList : DataItemList<ItunesBookmark, AWH>, ZVH, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {

        ItunesBookmarks _Parent;
        ZGK _State;
        
        /// <summary>
        /// Sets the sync state to None and empties this list.
        /// </summary>
        internal void NHB()
        {
            _State = ZGK.None;
            ListClear();
        }

        /// <summary>
        /// The last number handed out. It only grows and is never reset.
        /// </summary>
        int _Version;
        /// <summary>
        /// A list of bookmarks of a device backup
        /// </summary>
        /// <param name="parent">The bookmarks owner</param>
        internal ItunesBookmarkList(ItunesBookmarks parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// Capability of this device
        /// </summary>
        public DHK BB
        {
            get { return DHK.ImportOnly; }
        }

        /// <summary>
        /// Sync state of this list
        /// </summary>
        public ZGK SyncState
        {
            get { return _State; }
        }
        /// <summary>
        /// Gets the kind of device.
        /// </summary>
        public AHK CB
        {
            get { return AHK.MobileDevice; }
        }
        /// <summary>
        /// Creates a bookmark, numbers it and adds it to this list.
        /// </summary>
        /// <returns>The created bookmark</returns>
        public AWH I(string Url, string Title, int Index, BWH IsDirectory)
        {
            ItunesBookmark _result = new ItunesBookmark(_Parent, Url, Title, Index, IsDirectory);
            // Numbers start at 1 and increase per created bookmark. For example, the third
            // bookmark gets TB 3.
            _result.TB = _Version = _Version + 1;
            Add(_result);
            return _result;
        }

        /// <summary>
        /// A linear search by number, not by position. It returns null when no item has that
        /// number.
        /// </summary>
        public AWH OD(int index)
        {
            foreach (AWH _item in (IEnumerable<AWH>)this)
            {
                ItunesBookmark _result = DEH.I(_item);
                if (_result.TB == index)
                {
                    return _result;
                }
            }
            return null;
        }

        void ZVH.RemoveAt(int I)
        {
            base.RemoveAt(I);
        }

        /// <summary>
        /// Removes all items from this DataItemList
        /// </summary>
        void ZVH.Clear()
        {
            base.Clear();
        }

        AWH ZVH.get_SN(int I)
        {
            return this[I];
        }

        int ISyncVersioned.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }

}
