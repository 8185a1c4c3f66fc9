/*
 * Holds one device's contact, group, account and label lists, each built with a reference back to
 * this manager, and tracks a sync state and version for them. Load runs the account, label and
 * contact load tasks as one combined task, and when it completes OnLoaded sets the state to Normal
 * on success or Invalid otherwise. The group list is not part of Load. ClearAll empties all four
 * lists at once, resets the state to Normal and raises the version.
 */
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
    class ContactManager : IContactManager
    {
        #region Fields

        private BlackBerryDevice device;
        private ContactList contactList;
        private ContactGroupList groupList;
        private ContactAccountList accountList;
        private ContactPropertyLabelList labelList;

        /// <summary>
        /// Holds the enum's default value until Load completes or ClearAll runs.
        /// </summary>
        private SyncState syncState;
        /// <summary>
        /// Starts at 0, and in this class only ClearAll raises it, so a caller can compare two
        /// readings to tell whether the lists were cleared in between.
        /// </summary>
        private int syncVersion;

        #endregion

        #region Constructors

        public ContactManager(BlackBerryDevice device)
        {
            this.device = device;
            // Each list gets this manager as its owner.
            contactList = new ContactList(this);
            groupList = new ContactGroupList(this);
            accountList = new ContactAccountList(this);
            labelList = new ContactPropertyLabelList(this);
        }

        #endregion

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

        #region IMobileResManager Members

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // OnLoaded is passed along with the caller's callback, so the manager's sync state is
            // set from the result the combined task reports.
            MultiAsyncTask task = new MultiAsyncTask(
                 OnLoaded, callback, null, userState);

            // The sub-tasks get no callback or state of their own, so only the combined task
            // reports to the caller.
            task.Add(accountList.GetLoadTask(null, null));
            task.Add(labelList.GetLoadTask(null, null));
            task.Add(contactList.GetLoadTask(null, null));
            task.Start();

            return task;
        }

        private void OnLoaded(object sender, SyncCompletedEventArgs e)
        {
            // Any result other than Succeeded leaves the manager Invalid.
            if (e.Result == SyncResult.Succeeded)
                syncState = SyncState.Normal;
            else
                syncState = SyncState.Invalid;
        }

        /// <summary>
        /// clear all local contact data
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // The lists are emptied in memory before returning, so the returned task has no work
            // left to do.
            accountList.Clear();
            contactList.ListClear();
            groupList.ListClear();
            labelList.Clear();

            syncState = SyncState.Normal;
            syncVersion++;

            return new DummyAsyncTask(true, callback, userState);
        }

        #endregion

        #region IMobileSync Members

        public BlackBerryDevice Device
        {
            get { return device; }
        }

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
            // The two flags are combined with bitwise OR.
            get { return MobileSyncSupports.NotifyBeforeSync | MobileSyncSupports.NotifyAfterSync; }
        }

        #endregion
    }
}
