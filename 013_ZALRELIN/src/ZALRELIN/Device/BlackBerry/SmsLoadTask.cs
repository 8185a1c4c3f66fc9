/*
 * Runs in the background to reload an SMSManager's message and thread lists from the device's
 * SimSMSDB. Both lists are cleared and marked Syncing before the load. They are then marked
 * Success, or Failed if anything throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ZALRELIN.Device.BlackBerry
{
    class SmsLoadTask : AsyncTask
    {
        private SMSManager manager;
        public SmsLoadTask(SMSManager manager, SyncCompletedHandler handler, object userState)
            :base(handler, userState)
        {
            this.manager = manager;
        }

        /// <summary>
        /// Clearing both lists before loading means observers see empty lists until the load ends,
        /// and a failed load leaves them partly filled. Each SmsItem is linked to the SmsThread it
        /// was built under.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            this.manager.smsList.SyncState = SyncState.Syncing;
            this.manager.threadList.SyncState = SyncState.Syncing;
            this.manager.smsList.ListClear();
            this.manager.threadList.ListClear();

            try
            {
                // Passing false leaves out conversations with no message that parsed.
                List<ThreadRecord> threads = this.manager.Device.SimSMSDB.GetSimThreadList(false);
                foreach (ThreadRecord thread in threads)
                {
                    SmsThread currentThread = new SmsThread(this.manager, thread);
                    this.manager.threadList.Add(currentThread);
                    foreach (SmsRecord sms in thread.Items)
                    {
                        SmsItem smsItem = new SmsItem(currentThread, sms);
                        this.manager.smsList.Add(smsItem);
                    }
                }

                this.manager.smsList.SyncState = SyncState.Success;
                this.manager.threadList.SyncState = SyncState.Success;

                return true;
            }
            catch (Exception ex)
            {
                this.manager.smsList.SyncState = SyncState.Failed;
                this.manager.threadList.SyncState = SyncState.Failed;

                Trace.WriteLine("<MT_BB> Load Sms Task Error: " + ex.Message);
                Trace.WriteLine(ex.StackTrace);
            }
            // Only reached on failure, because the success path returns before this line.
            Trace.Flush();
            return false;
        }
    }
}
