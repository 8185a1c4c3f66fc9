/*
 * Serves the SMS part of a backup device from one SmsThreadList, created in the constructor and
 * returned by both Threads properties. PrepareSave chooses by purpose: it finishes at once, loads
 * the thread list, or empties it through ClearAll. Reset, ClearAll and SMSCount all work on that
 * same list, and SMSCount reads either the list's statistics or its loaded items. Sending a
 * message from here throws NotSupportedException.
 */
using System;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// Sms manager
    /// </summary>
    internal class SMSManager : ISmsManager, IMobilePrepareSaveSync, IMobileResManager
    {
        private BackupDevice device;
        /// <summary>
        /// A fixed set of three SmsCapacitabilities flags, returned unchanged by the
        /// Capacitabilities property.
        /// </summary>
        private const SmsCapacitabilities capacitities = SmsCapacitabilities.CanCreateNewThread | SmsCapacitabilities.ExistedThread
            | SmsCapacitabilities.AllSmsThreadCanRead;

        private SmsThreadList threads;

        /// <summary>
        /// Event SmsNotification
        /// </summary>
        public event SmsNotificationEventHandler SmsNotification;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="device"></param>
        public SMSManager(BackupDevice device)
        {
            this.device = device;
            // The list gets this manager so it can reach Device.FileManager when it loads and
            // saves the message file.
            this.threads = new SmsThreadList(this);
        }

        internal void Reset()
        {
            this.threads.Reset();
        }

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed,
            out IAsyncTask task)
        {
            throw new NotSupportedException();
        }

        internal void OnSmsNotification(SmsNotificationEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed after the null check
            // cannot lead to a call on null.
            SmsNotificationEventHandler handler = SmsNotification;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            this.threads.ListClear();
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed,
            object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.BackupFile:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.SaveToDevice:
                    // Loads from the backup only when the list has not yet finished a successful
                    // load; otherwise it completes without touching the threads.
                    if (this.threads.SyncState == SyncState.SuccessCompleted)
                        return new DummyAsyncTask(true, completed, userState);
                    else
                        return this.threads.Load(completed, userState);
                case PurposeOfPrepareSave.Restore:
                    // A restore begins by emptying the thread list through ClearAll.
                    return ((IMobileResManager)this).ClearAll(completed, userState); 
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed,
            object userState)
        {
            return null;
        }
        
        /// <summary>
        /// Sms count
        /// </summary>
        public int SMSCount
        {
            get
            {
                int count = 0;
                // After a successful statistics pass, the count comes from the stat item that
                // SmsThreadList.OnStatLoaded fills in. Otherwise it adds up the loaded items, so
                // threads holding 3 and 5 messages give 8.
                if (this.threads.StatState == SyncState.SuccessCompleted)
                {
                    count = this.threads.StatItem.Count;
                }
                else
                    foreach (SmsThread thread in this.threads)
                        count += thread.Items.Count;
                return count;
            }
        }

        /// <summary>
        /// Device
        /// </summary>
        public BackupDevice Device
        {
            get { return this.device; }
        }

        ISmsThreadList ISmsManager.Threads
        {
            get { return this.threads; }
        }

        /// <summary>
        /// Threads
        /// </summary>
        public SmsThreadList Threads
        {
            get { return this.threads; }
        }

        ISmsItemList ISmsManager.AllSms
        {
            get { return null; }
        }

        /// <summary>
        /// Capacitabilities
        /// </summary>
        public SmsCapacitabilities Capacitabilities
        {
            get { return capacitities; }
        }
    }
}
