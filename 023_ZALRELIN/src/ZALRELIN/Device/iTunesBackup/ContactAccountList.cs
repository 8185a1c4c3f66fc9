/*
 * List of contact accounts for a backup device; each load leaves it holding exactly one local
 * account. Load starts the task built by GetLoadTask, while ContactManager runs GetLoadTask inside
 * its own task. The worker clears the list, adds the account, marks the list Synced and increments
 * syncVersion. Callers cannot add accounts, and lookups go by name without regard to case.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Utils;
using iCloud.Client.AB.Model;
using WUL.Localization;

using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class ContactAccountList : List<IContactAccount>
        , IContactAccountList
    {
        private iTunesBackupDevice device;

        private SyncState syncState;

        /// <summary>
        /// Incremented on each load so that a reload is visible as a change; ContactManager adds it
        /// into its own total.
        /// </summary>
        private int syncVersion;

        /// <summary>
        /// Set by each load to the account just added; it is null before the first load.
        /// </summary>
        private ContactAccount localAccount;

        internal ContactAccountList(iTunesBackupDevice device)
        {
            this.device = device;
        }

        #region IMobileListSync >

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            AsyncTask task = GetLoadTask(callback, userState);
            task.Start();
            return task;
        }

        internal AsyncTask GetLoadTask(SyncCompletedHandler callback, object userState)
        {
            // Returned unstarted, so a parent task can run it inline.
            return new AsyncTask(new AsyncTaskWorkCallback(OnLoadWorker),
                                 null, callback, userState);
        }

        private bool OnLoadWorker(AsyncTask task, object userState)
        {
            // Clearing first keeps repeated loads from stacking up local accounts.
            Clear();

            //新建设备联系人账户
            ContactAccount phoneAccount = new ContactAccount(0, "Local", ML.GetText("INF_PhoneAccount", "iDevice"), (AccountKind)1);

            base.Add(phoneAccount);
            localAccount = phoneAccount;

            this.syncState = SyncState.Synced;
            syncVersion++;
            return true;
        }

        #endregion

        #region IContactAccountList >
        public IContactAccount Add()
        {
            // Adding accounts is not supported; both Add overloads throw NotSupportedException.
            throw new NotSupportedException();
        }

        public IContactAccount Add(string name)
        {
            throw new NotSupportedException();
        }
        public IContactAccount Find(string accountName)
        {
            foreach (IContactAccount item in this)
            {
                // With ignoreCase set to true, "local" matches "Local". The first match is
                // returned, or null if there is none.
                if (String.Compare(item.Name, accountName, true) == 0)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// 本地账户（设备上）
        /// </summary>
        public ContactAccount LocalAccount { get { return localAccount; } }
        #endregion
 
        #region IMobileDataSync >

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Cover | MobileSyncMethods.ClearAll;
            }
        }

        /// <summary>
        /// 状态标志
        /// </summary>
        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        internal void SetSyncState(SyncState state)
        {
            syncState = state;
        }

        public int SyncVersion
        {
            get
            {
                return syncVersion;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            // Accounts can only be reloaded, not saved.
            get { return MobileSyncSupports.Reload; }
        }
        #endregion

        #region IList<IContactAccount> > 成员

        void IContactAccountList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IContactAccount IContactAccountList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
