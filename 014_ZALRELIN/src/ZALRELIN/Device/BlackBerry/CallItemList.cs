/*
 * Holds the call log items read from the backup. OnLoad empties the list, turns every
 * CalllogRecord from the file manager into a CallItem and raises maxId to the highest id seen; Add
 * gives each new call the next id above it. Find scans the list for an id. Saving the list throws
 * NotSupportedException, SupportSyncMethods reports None, and the explicit ICallItemList members
 * forward to the base list.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
    class CallItemList : ReadSyncDataItemList<CallItem, ICallItem>, ICallItemList
    {
        const string CallListName = "Calllogs.list";
        CalllogManager owner;

        public CallItemList(CalllogManager owner)
        {
            this.owner = owner;
        }
        /// <summary>
        /// Ids for new items start after this counter. OnLoad raises it to the highest loaded id.
        /// </summary>
        int maxId = 0;
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Emptied first, so loading again replaces the earlier items rather than adding to
            // them.
            ListClear();
            CalllogRecord[] callLogs = owner.Device.FileManager.LoadContent<CalllogRecord>();
            // With no records the list stays empty and the load still reports success.
            if (callLogs != null)
            {
                foreach (var callLog in callLogs)
                {
                    CallItem item = new CallItem(owner, callLog);
                    // Loaded ids 3, 7 and 5 leave maxId at 7, so the next Add gets id 8.
                    maxId = Math.Max(maxId, item.Id);
                    this.ListAdd(item);
                    // Accepting changes right after the add marks each loaded item as unchanged.
                    item.AcceptChanges();
                }
            }
            return true;
        }

        #region ICallItemList 成员

        public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
        {
            CallItem callItem = new CallItem(owner, number, time, duration, calltype);
            // The counter is raised before it is read, so the new id is above every id seen at
            // load.
            callItem.Id = ++maxId;
            // Uses the list's public Add, not the ListAdd used while loading.
            this.Add(callItem);
            return callItem;
        }

        public ICallItem Find(int id)
        {
            ICallItem item = null;
            // Linear scan; the first item with a matching id wins, and null means no match.
            foreach (ICallItem cItem in this)
            {
                if (cItem.Id == id)
                {
                    item = cItem;
                    break;
                }
            }
            return item;
        }

        #endregion

        #region IMobileResManager 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        #endregion

        #region IMobileSync 成员

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region ICallItemList 成员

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
