/*
 * Manages SMS for one BlackBerryDevice. It owns one SmsThreadList and reports read, save and
 * thread support through fixed capability flags. The message count is computed by walking the
 * threads rather than stored. ClearAll empties the thread list immediately and returns a
 * DummyAsyncTask. Notifications reach subscribers through OnSmsNotification.
 */
using System;
using ZALRELIN.Device.Backup;
using ZALRELIN.Tasks;
using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerry
{
    internal class SMSManager : ISmsManager
    {
        private BlackBerryDevice device;
        private const SmsCapacitabilities capacitities = SmsCapacitabilities.ReadSms | SmsCapacitabilities.SaveSms | SmsCapacitabilities.Threads;
        private SmsThreadList threads;

        public SMSManager(BlackBerryDevice device)
        {
            this.device = device;
            this.threads = new SmsThreadList(this);
        }

        #region ISmsManager Members

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            task = null;
            return null;
        }

        public event SmsNotificationEventHandler SmsNotification;

        internal void OnSmsNotification(SmsNotificationEventArgs e)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null to invoke.
            SmsNotificationEventHandler handler = SmsNotification;
            if (handler != null)
                handler(this, e);
        }

        #endregion

        #region IMobileResManager Members
        /// <summary>
        /// Empties the threads with ListClear, the same call OnLoad uses before reloading. It then
        /// wraps the outcome in a DummyAsyncTask built with true, the callback and the state.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            this.threads.ListClear();
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        /// <summary>
        /// Sums the item counts of all threads on every read, so threads with 3 and 5 messages give
        /// 8; with no threads it is 0.
        /// </summary>
        public int SMSCount
        {
            get 
            {
                int count = 0;
                foreach (SmsThread thread in this.threads)
                {
                    count += thread.Items.Count;
                }
                return count;
            }
        }

        public BlackBerryDevice Device
        {
            get { return this.device; }
        }

        ISmsThreadList ISmsManager.Threads { get { return this.threads; } }
        public SmsThreadList Threads { get { return this.threads; } }

        ISmsItemList ISmsManager.AllSms { get { return null; } }

        public SmsCapacitabilities Capacitabilities { get { return capacitities; } }
    }
}
