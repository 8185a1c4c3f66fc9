/*
 * Entry point for the SMS data of an iTunes backup device. It creates and owns the thread list and
 * a flat all-messages list, each with this manager as owner. It holds the shared counters
 * maxThreadId and maxMsgId, which the lists and messages read and raise to hand out new ids.
 * SendSms returns null with a null task, and ClearAll empties only the thread list and returns a
 * DummyAsyncTask. PrepareSave throws, and subscriptions to SmsNotification are dropped.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.DeviceManage;
using ZALRELIN.Conversion;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    class SMSManager : ISmsManager
    {
        private iTunesBackupDevice device;

        SmsThreadList threads;
        SmsItemList allSms;

        internal string giMsgAccount_id;
        internal string giMsgAccount_login;
        internal string gSMSAccount_id;
        internal string gSMSAccount_login;

        /// <summary>
        /// Highest ids seen so far. SmsItem's record constructor raises maxMsgId to any larger
        /// loaded id, and the Add methods pre-increment these counters. For example, after loading
        /// message ids 3 and 7, the next added message gets id 8.
        /// </summary>
        internal int maxThreadId;
        internal int maxMsgId;
        internal bool isClearing = false;

        internal IList<string> attachmentFiles;

        public SMSManager(iTunesBackupDevice device)
        {
            this.device = device;
            this.threads = new SmsThreadList(this);
            this.allSms = new SmsItemList(this);
        }

        private SmsCapacitabilities capacitities =
            SmsCapacitabilities.ReceiveSms | SmsCapacitabilities.Attachment;

        public ISmsItem SendSms(string toNumber, string content, SmsType smsType,
            SyncCompletedHandler completed, out IAsyncTask task)
        {
            task = null;
            return null;
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            this.threads.ListClear();
            return new DummyAsyncTask(true, callback, userState);
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        internal bool IsClearing
        {
            get { return this.isClearing; }
        }

        public iTunesBackupDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// Prefers the sum over threads once the thread list has finished syncing, then the flat
        /// list's count if that has finished, and 0 otherwise. For example, threads holding 2 and 5
        /// messages give 7, even when allSms has also finished.
        /// </summary>
        public int SMSCount
        {
            get
            {
                if (this.threads.SyncState == SyncState.Finished)
                {
                    int sum = 0;
                    foreach (SmsThread thread in this.threads)
                    {
                        sum += thread.Items.Count;
                    }
                    return sum;
                }
                else if (this.allSms.SyncState == SyncState.Finished)
                {
                    return this.allSms.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        ISmsThreadList ISmsManager.Threads
        {
            get { return this.threads; }
        }
        public SmsThreadList Threads
        {
            get { return this.threads; }
        }

        ISmsItemList ISmsManager.AllSms
        {
            get { return this.AllSms; }
        }
        public SmsItemList AllSms
        {
            get { return this.allSms; }
        }

        public SmsCapacitabilities Capacitabilities
        {
            get { return this.capacitities; }
        }

        /// <summary>
        /// Returns a new array on each read, so a caller changing it does not affect other callers.
        /// </summary>
        public string[] SupportFileExtensions
        {
            get { return new string[] { "mp4", "3gp", "m4v", "mov", "m4p", "mp3", "m4a", "aac", "wav", "aif", "m4r", "m4b" }; }
        }

        public IEncodeParams EncodeParams
        {
            // Built on each read from the device's current screen size, with Video media type and
            // the iOS platform.
            get { return EPEncodeParams.Build(device.DeviceInfo.ScreenSize, MediaType.Video, MobilePlatformID.iOS); }
        }

        MediaCapacitability IMediaCapacitability.Capacitabilities
        {
            get { return MediaCapacitability.All; }
        }

        /// <summary>
        /// The add and remove accessors are empty, so handlers are never stored and never called.
        /// </summary>
        public event SmsNotificationEventHandler SmsNotification
        {
            add { }
            remove { }
        }
   }
}
