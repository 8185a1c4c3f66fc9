using System;
using ZALRELIN.Device.Calendars;
using ZALRELIN.Device;
using ZALRELIN.Tasks;
using System.Diagnostics;
using ZALRELIN.Device.iTunesBackup;
using System.Dynamic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// An event of a device backup.
    /// </summary>
    class ItunesEvent : GSB<ISB>, NYH, HHK, OYH, IEditableTitle, IRecordTitle, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        ItunesEvents _ItunesEvents;

        public ItunesEvent(ItunesEvents parent)
        {
            _ItunesEvents = parent;
            // A new event gets a random id seeded from a new Guid. Ids are not guaranteed unique.
            BT.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }
        /// <summary>
        /// Contructor used for defining an event of the backup's calendars and events
        /// </summary>
        /// <param name="parent">
        /// The calendars and events this item belongs to
        /// </param>
        /// <param name="info"></param>
        internal ItunesEvent(ItunesEvents parent, ISB info)
            : this(parent)
        {
            // Replaces the info object, so the random id set by the chained constructor is
            // discarded.
            BT = info;
        }

        /// <summary>
        /// Indicates the event item is a local item
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _IsLocal;
        public bool IsLocal
        {
            get { return _IsLocal; }
            set { _IsLocal = value; }
        }
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _IsReminder;
        public bool IsReminder
        {
            get { return _IsReminder; }
            set { _IsReminder = value; }
        }

        #region update

        /// <summary>
        /// Copies the number and title from a matching item. Results that EEH.I does not convert
        /// are ignored.
        /// </summary>
        public void ND(object result)
        {
            NYH _IE = EEH.I(result);
            if (_IE != null)
            {
                TB = ((IIntIdentifiable)_IE).TB;
                Title = ((IEditableTitle)_IE).Title;
            }
        }
        #endregion
    }
}
