/*
 * Builds the whole SMS thread list in one pass. For each thread record it loads the thread's
 * messages, each message's contact id and attachments, and then adds the finished SmsThread to the
 * list. Progress has three steps: contacts, database, and the per-thread loop, during which it
 * reports the percentage of messages processed. The constructor marks the list Progressing, and
 * OnWork ends with Full, or with NotExisted when the database file is missing.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System;
    using System.Collections.Generic;

    internal sealed class LoadSMSThreadListTask : AsyncTask
    {
        private SmsThreadList owner;

        private bool forceReload;

        public LoadSMSThreadListTask(SmsThreadList owner, bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            owner.SyncState = SyncState.Progressing;
        }

        protected override bool OnWork(object workUserState)
        {
            bool success = false;
            StepCount = 3;
            owner.ListClear();

            var device = owner.Owner.Device;
            IncStep();
            var contactManager = device.ContactManager;
            contactManager.EnsureLoad(this);

            IncStep();
            using (var db = SMSUtils.GetSMSDB(device.Version, device.BackupDiretoryInfo.SMSDBFullPath))
            {
                if (db.Exists)
                {
                    // The total message count serves only as the denominator for progress.
                    int msgCount = db.GetMsgCount();
                    IList<ZALRELIN.Device.Base.IOSThreadRecord> records = db.GetThreads();
                    int index = 0;
                    foreach (var record in records)
                    {
                        var thread = new SmsThread(owner.Owner, record);
                        var messages = db.GetItems(thread);
                        int length = messages.Count;
                        foreach (var message in messages)
                        {
                            var contactId = 0;
                            var contact = contactManager.Contacts.FindByNumberOrEmail(message.number);
                            if (contact != null)
                            {
                                contactId = contact.Id;
                            }

                            var item = new SmsItem(thread, message);
                            item.ContactId = contactId;

                            //Set attachments
                            var attachments = db.GetAttachments(item, device.BackupDiretoryInfo.FilePath);
                            foreach (var ar in attachments)
                            {
                                var att = new Attachment(item, ar);
                                item.Attachments.ListAdd(att);
                                att.AcceptChanges();
                            }

                            thread.Items.ListAdd(item);
                            item.AcceptChanges();
                            item.Attachments.SyncState = SyncState.Full;
                        }

                        owner.ListAdd(thread);
                        thread.AcceptChanges();
                        // Items were filled above, so the thread's item list is marked Full
                        // without a separate load.
                        thread.Items.SyncState = SyncState.Full;

                        // index accumulates message counts across threads. With threads of 10, 30
                        // and 60 messages and msgCount 100, the reported values are 10, 40 and
                        // 100.
                        index += length;
                        // The check avoids dividing by zero for an empty database. The 100L keeps
                        // index * 100 in long arithmetic, so large counts cannot overflow int.
                        if (msgCount > 0)
                        {
                            ReportStepProgress((int)(index * 100L / msgCount));
                        }
                    }

                    owner.SyncState = SyncState.Full;
                    success = true;
                }
                else
                {
                    // file not exists
                    owner.SyncState = SyncState.NotExisted;
                }
            }

            return success && base.OnWork(workUserState);
        }
    }
}
