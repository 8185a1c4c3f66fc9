using System.Collections.Generic;
using System.Collections;
using ZALRELIN.Device.Calendars;
using ZALRELIN.Device;
using ZALRELIN.Tasks;
using ZALRELIN.Utilities;
using ZALRELIN.Device.iTunesBackup;
using System.Dynamic;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A DataItemList of the calendars of a device backup.
    /// </summary>
    class ItunesCalendarList : DataItemList<ItunesEvent, NYH>, PYH, ILoadable, IEditable, ISyncVersioned, ICommittable, HWH
    {
        ItunesEvents _Parent;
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
        /// A DataItemList of the calendars of a device backup.
        /// </summary>
        /// <param name="parent">the calendars and events that own this list</param>
        internal ItunesCalendarList(ItunesEvents parent)
        {
            _Parent = parent;
        }

        /// <summary>
        /// Device Sync capability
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
        /// Creates a calendar item and adds it to this list.
        /// </summary>
        /// <returns>
        /// The created item
        /// </returns>
        public NYH I()
        {
            ItunesEvent _result = new ItunesEvent(_Parent);
            Add(_result);
            return _result;
        }

        /// <summary>
        /// Gets an item of this list by its id.
        /// </summary>
        /// <param name="index">Id of the item.</param>
        /// <returns>The item with the given id, or null.</returns>
        public NYH OD(int index)
        {
            foreach (NYH item in (IEnumerable<NYH>)this)
            {
                ItunesEvent result = FEH.I(item);
                if (result.TB == index)
                {
                    return result;
                }
            }
            return null;
        }

        #region Base methods to be hided 
        void PYH.RemoveAt(int I)
        {
            // Removes by position, not by id.
            base.RemoveAt(I);
        }
        NYH PYH.get_SN(int I)
        {
            return this[I];
        }

        int ISyncVersioned.SyncVersion
        {
            get { return base.SyncVersion; }
        }
        #endregion

    }
}
