/*
 * Holds the call-log entries of a backup as a list of CallItem objects. It reloads the list on
 * demand, creates new entries with increasing ids and finds entries by id. The ICallItemList
 * members forward to the base list.
 */
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class CallItemList : ZALRELIN.Device.Backup.ReadSyncDataItemList<CallItem, ICallItem>, ICallItemList
    {
        const string CallListName = "Calllogs.list";

        CalllogManager owner;
        /// <summary>
        /// Last id handed out by Add; it starts at 0 and OnLoad does not change it.
        /// </summary>
        int maxId;

        public CallItemList(CalllogManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Clears the list first, then adds a CallItem per record and calls AcceptChanges on each;
        /// with no records the list stays empty and the load still reports true.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            base.ListClear();

            CalllogRecord[] callLogs = null;

            if (callLogs != null)
            {
                foreach (CalllogRecord callLog in callLogs)
                {
                    CallItem callItem = new CallItem(owner, callLog);
                    base.ListAdd(callItem);
                    callItem.AcceptChanges();
                }
            }
            return true;
        }

        public ICallItem Add(string number, System.DateTime time, System.TimeSpan duration, CallType calltype)
        {
            CallItem item = new CallItem(owner, number, time, duration, calltype);
            // Pre-increment: with maxId at 0 the first added call gets id 1, the next 2.
            item.Id = ++maxId;
            Add(item);
            return item;
        }

        public ICallItem Find(int id)
        {
            ICallItem result = null;
            // Linear scan that returns the first item with the id, or null when none matches.
            foreach (ICallItem item in this)
            {
                if (item.Id == id)
                {
                    result = item;
                    break;
                }
            }
            return result;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new System.NotImplementedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            // Items are saved one at a time.
            get { return MobileSyncMethods.OneByOne; }
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new System.NotImplementedException();
        }

        #region ICallItemList Members

        bool ICallItemList.Contains(ICallItem value)
        {
            return base.Contains(value);
        }

        void ICallItemList.Clear()
        {
            base.Clear();
        }

        bool ICallItemList.Remove(ICallItem value)
        {
            return base.Remove(value);
        }

        void ICallItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ICallItem ICallItemList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
