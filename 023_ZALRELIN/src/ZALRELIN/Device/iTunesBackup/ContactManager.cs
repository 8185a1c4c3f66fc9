/*
 * Coordinates the contact data of a backup device: one account list, one group list, one contact
 * list and one label list. Load and EnsureLoad both build the same task. Its worker clears the
 * three data lists, runs the account load, then runs LoadContactDBTask, and sets the manager's
 * SyncState from that last task's result alone. EnsureLoad loads only from NotLoad, inside the
 * caller's task. SyncVersion is the sum of the three lists' versions, and ClearAll, PrepareSave
 * and LoadCount return null.
 */
using System;

using ZALRELIN.Utils;
using WUL.Localization;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS;

using ZALRELIN.Device.Base;
using ZALRELIN.Device.Backup;
namespace ZALRELIN.Device.iTunesBackup
{
    internal class ContactManager : IContactManager
    {
        public const int DOWN_DELAY_UPDATETIME = 500;

        private ContactList contacts;

        private ContactGroupList groups;

        private ContactAccountList accounts;
        
        private ContactPropertyLabelList labels;
        private SyncState syncState;

        private iTunesBackupDevice device;

        internal int lastDownLoadTime = 0;

        public ContactManager(iTunesBackupDevice device)
        {
            // The device is assigned before the lists are built, because ContactGroupList's
            // constructor reads owner.Device.
            this.device = device;

            this.accounts = new ContactAccountList(device);
            this.groups = new ContactGroupList(this);
            this.contacts = new ContactList(this, device);
            this.labels = new ContactPropertyLabelList();
        }

        ~ContactManager()
        {
            // The finalizer and Dispose() both end in Dispose(bool); Dispose() also suppresses
            // finalization.
            this.Dispose(false);
        }

        public void Close()
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }

        public bool EnsureLoad(AsyncTask parentTask)
        {
            // Only NotLoad triggers a load, running inside parentTask with forceReload false.
            // Loading, Synced and Error all return true without reloading.
            if (syncState == SyncState.NotLoad)
            {
                AsyncTask task = GetLoadTask(false, null, null);
                bool succeed = parentTask.ExecuteTask(task);
                return succeed;
            }

            return true;
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // Starts at once with forceReload true; the caller observes completion through the
            // returned task or the callback.
            AsyncTask task = GetLoadTask(true, completed, userState);
            task.Start();
            return task;
        }

        public AsyncTask GetLoadTask(bool forceReload,
            SyncCompletedHandler completed, object userState)
        {
            // forceReload is the task's second argument and arrives in OnLoadWorker as userState;
            // the caller's own userState goes to the completion callback.
            return new AsyncTask(new AsyncTaskWorkCallback(OnLoadWorker),
                forceReload, completed, userState);
        }

        private bool OnLoadWorker(AsyncTask task, object userState)
        {
            syncState = SyncState.Loading;
            // The cast throws if the task was built with anything other than a bool.
            bool forceReload = (bool)userState;

            // All three lists are cleared so a reload does not mix old and new items.
            accounts.Clear();
            groups.ListClear();
            contacts.ListClear();

            bool succeed = false;
            // Two steps: the account load, then the database parse.
            task.StepCount = 2;

            //Account
            task.ExecuteTask(accounts.GetLoadTask(null, null));
            task.IncStep();

            // Only this task's result decides success; the account load's result above is not
            // checked.
            ZALRELIN.Device.iTunesBackup.Contacts.LoadContactDBTask parseTask
                = new ZALRELIN.Device.iTunesBackup.Contacts.LoadContactDBTask(this);

            succeed = task.ExecuteTask(parseTask);
            if (succeed)
            {
                syncState = SyncState.Synced;
            }
            else
            {
                syncState = SyncState.Error;
            }

            return succeed;
        }

        public IAsyncTask LoadCount(SyncCompletedHandler callback)
        {
            return null;
        }

        #region IContactManager >
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {

            return null;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
            SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion
        #region DeviceDataManager<IContactManager>

        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get
            {
                // Example: versions 1, 0 and 2 give 3, so a version bump in any of the three lists
                // changes the total.
                return accounts.SyncVersion
                     + groups.SyncVersion
                     + contacts.SyncVersion;
            }
        }

        /// <summary>
        /// 获取此管理器支持的同步方法
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Reload | MobileSyncSupports.Save; }
        }

        public ContactCapacitabilities Capacitabibities
        {
            get
            {
                // Backup contacts can be added and can carry custom properties, custom labels and
                // photos.
                return ContactCapacitabilities.Add
                     | ContactCapacitabilities.AddCustomProperties
                     | ContactCapacitabilities.CustomLabels
                     | ContactCapacitabilities.Photos;
            }
        }
      #endregion

        #region IContactManager >
        public ContactAccountList Accounts
        { get { return accounts; } }

        IContactAccountList IContactManager.Accounts
        { get { return accounts; } }

        public ContactGroupList Groups
        { get { return groups; } }

        IContactGroupList IContactManager.Groups
        { get { return groups; } }

        public ContactList Contacts
        { get { return contacts; } }

        IContactList IContactManager.Contacts
        { get { return contacts; } }

        public ContactPropertyLabelList Labels
        { get { return labels; } }

        IContactPropertyLabelList IContactManager.Labels
        { get { return labels; } }
        #endregion
    }
}
