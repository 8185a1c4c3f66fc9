using ZALRELIN.Device.Bookmarks;
using ZALRELIN.Device;
using ZALRELIN.Tasks;
using System.Diagnostics;
using ZALRELIN.Utilities;
using ZALRELIN.Device.iTunesBackup;
using System.Dynamic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A bookmark of a device backup.
    /// </summary>
    class ItunesBookmark : YRB<ZRB>, AWH, HHK, IEditableTitle, IRecordTitle, IDeviceItem, IIntIdentifiable, ISyncItem, IThumbnailSource
    {
        ItunesBookmarks _ItunesBookmarks;

        /// <summary>
        /// Contructor used for defining a bookmark of the backup's bookmarks
        /// </summary>
        /// <param name="parent">
        /// The bookmarks this item belongs to
        /// </param>
        internal ItunesBookmark(ItunesBookmarks parent, ZRB info)
            : base(info)
        {
            _ItunesBookmarks = parent;
        }
        /// <summary>
        /// Indicates the bookmark item is a local item
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _IsLocal;
        public bool IsLocal
        {
            get { return _IsLocal; }
            set { _IsLocal = value; }
        }

        #region update

        /// <summary>
        /// Copies only the title and the two shown members from a matching item. Results that CEH.I
        /// does not convert are ignored.
        /// </summary>
        public void ND(object result)
        {
            AWH _IB = CEH.I(result);
            if (_IB != null)
            {
                Title = ((IEditableTitle)_IB).Title;
                US = _IB.US;
                UI = _IB.UI;
            }
        }
        #endregion
    }
}
