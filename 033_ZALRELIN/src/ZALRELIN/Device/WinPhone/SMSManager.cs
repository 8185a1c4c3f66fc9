/*
 * Gives the Windows Phone backup device an SMS manager that holds message threads in memory
 * through SmsThreadList and declares receiver-only capability. Message counts and clearing work
 * only on that in-memory list.
 */
using System;

using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhone {
    internal class SMSManager : ISmsManager, IMobileResManager {
        private WinPhoneBackupDevice device;

        private const SmsCapacitabilities capacitities = SmsCapacitabilities.AsReceiver;

        private SmsThreadList threads;

        public SMSManager(WinPhoneBackupDevice device) {
            this.device = device;
            this.threads = new SmsThreadList(this);
        }

        #region ISmsManager Members

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task) {
            task = null;
            return null;
        }

        /// <summary>
        /// The delegate is copied to a local first, so a handler removed between the null check and
        /// the call cannot cause a null reference.
        /// </summary>
        internal void OnSmsNotification(SmsNotificationEventArgs e) {
            SmsNotificationEventHandler evt = SmsNotification;
            if (evt != null) {
                evt(this, e);
            }
        }

        /// <summary>
        /// Empties the list without any device call and returns an already finished task that
        /// reports success.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState) {
            threads.ListClear();
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
            throw new NotSupportedException();
        }

        #endregion

        /// <summary>
        /// Recounted on every read by summing the items of each thread.
        /// </summary>
        public int SMSCount {
            get {
                int rs = 0;
                foreach (SmsThread thread in this.threads) {
                    rs += thread.Items.Count;
                }
                return rs;
            }
        }

        public WinPhoneBackupDevice Device {
            get { return device; }
        }

        ISmsThreadList ISmsManager.Threads {
            get { return this.threads; }
        }

        public SmsThreadList Threads {
            get { return this.threads; }
        }

        ISmsItemList ISmsManager.AllSms {
            get { return null; }
        }

        #region IMobileItemSync Members

        public StorePlaces StorePlaces {
            get { return StorePlaces.Main; }
        }

        public event SmsNotificationEventHandler SmsNotification;

        #endregion

        public SmsCapacitabilities Capacitabilities {
            get { return capacitities; }
        }
    }
}
