/*
 * Holds the contact, group, account and label lists of a backup device and tracks one sync state
 * and version for all of them. Load fills the label and contact lists through one combined task,
 * and that task's completion sets the state. ClearAll empties everything at once.
 */
using System;

using ZALRELIN.Device.WinPhone;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class ContactManager : IContactManager
    {
        WinPhoneBackupDevice device;

        ContactList contactList;
        ContactGroupList groupList;
        ContactAccountList accountList;
        ContactPropertyLabelList labelList;
        /// <summary>
        /// Set by OnLoaded and ClearAll; until one of them runs it keeps its default value.
        /// </summary>
        SyncState syncState;
        /// <summary>
        /// Raised by one on each ClearAll; Load does not change it.
        /// </summary>
        int syncVersion;

        public ContactManager(WinPhoneBackupDevice device)
        {
            this.device = device;
            this.contactList = new ContactList(this);
            this.groupList = new ContactGroupList(this);
            this.accountList = new ContactAccountList(this);
            this.labelList = new ContactPropertyLabelList(this);
        }

        #region IContactManager Members

        public IContactList Contacts
        {
            get { return contactList; }
        }

        public IContactGroupList Groups
        {
            get { return groupList; }
        }

        public IContactAccountList Accounts
        {
            get { return accountList; }
        }

        public IContactPropertyLabelList Labels
        {
            get { return labelList; }
        }

        public ContactCapacitabilities Capacitabibities
        {
            get { return ContactCapacitabilities.All; }
        }


        #endregion

        #region IMobileReadSync Members

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Both load tasks run under one MultiAsyncTask, labels added before contacts; groups
            // and accounts are not loaded here, and OnLoaded sees the combined result.
            MultiAsyncTask task = new MultiAsyncTask(OnLoaded, callback, null, userState);
            task.Add(labelList.GetLoadTask(null, null));
            task.Add(contactList.GetLoadTask(null, null));
            task.Start();
            return task;
        }

        void OnLoaded(Object sender, SyncCompletedEventArgs e)
        {
            // Only Succeed counts as clean; any other result marks the manager SyncError.
            if (e.Result == SyncResult.Succeed)
            {
                syncState = SyncState.IsClean;
            }
            else
            {
                syncState = SyncState.SyncError;
            }
        }

        #endregion

        #region IMobileResManager Members

        /// <summary>
        /// Clears all four lists and marks the manager clean synchronously, then returns a
        /// DummyAsyncTask built with true.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            accountList.Clear();
            contactList.ListClear();
            groupList.ListClear();
            labelList.Clear();
            syncState = SyncState.IsClean;
            // The version goes up even if the lists were already empty.
            syncVersion++;
            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        public WinPhoneBackupDevice Device
        {
            get { return device; }
        }

        #endregion

        #region IMobileListSync Members

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            // Only full reads are offered.
            get { return MobileSyncSupports.ReadAll; }
        }

        #endregion
    }
}
