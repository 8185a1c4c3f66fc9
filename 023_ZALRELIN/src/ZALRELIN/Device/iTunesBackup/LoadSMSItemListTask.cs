/*
 * Loads the SMS items of one thread into an SmsItemList, or of every thread when the list's
 * LoadAllMsg is set. Each message record is matched to a contact by number or email, wrapped as an
 * SmsItem with its attachments already loaded, and added to the list. The constructor marks the
 * list Progressing. OnWork leaves it Full when the database exists, or NotExisted when it does
 * not, and in that case returns false without calling base.OnWork.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System;
    using System.Collections.Generic;

    internal sealed class LoadSMSItemListTask : AsyncTask
    {
        private SmsItemList owner;

        private bool forceReload;

        public LoadSMSItemListTask(SmsItemList owner, bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.owner = owner;
            this.forceReload = forceReload;
            owner.SyncState = SyncState.Progressing;
        }

        protected override bool OnWork(object workUserState)
        {
            bool success = false;
            StepCount = 2;
            owner.ListClear();

            // owner.Owner is the thread this list belongs to, and that thread's Owner leads to the
            // device.
            var device = owner.Owner.Owner.Device;
            var thread = owner.Owner;
            var contactManager = device.ContactManager;
            contactManager.EnsureLoad(this);

            using (var db = SMSUtils.GetSMSDB(device.Version, device.BackupDiretoryInfo.SMSDBFullPath))
            {
                if (db.Exists)
                {
                    IList<ZALRELIN.Device.Base.IOSSmsRecord> messages;
                    if (owner.LoadAllMsg)
                    {
                        messages = db.GetItems();
                    }
                    else
                    {
                        messages = db.GetItems(thread);
                    }

                    foreach (var message in messages)
                    {
                        // ContactId stays 0 when no contact matches the message's number or email.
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

                        owner.ListAdd(item);
                        item.AcceptChanges();
                        // This is set after the attachments are added, so each item's attachment
                        // list is already marked Full and holds the records loaded here.
                        item.Attachments.SyncState = SyncState.Full;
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
