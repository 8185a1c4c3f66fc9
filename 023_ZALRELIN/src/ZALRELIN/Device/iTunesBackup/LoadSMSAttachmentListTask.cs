/*
 * Loads the attachments of one SMS item from the backup's SMS database into that item's
 * AttachmentList on a worker task. The constructor flags the list as Progressing as soon as the
 * task is built. OnWork then clears the list, makes sure contacts are loaded, opens the database
 * reader chosen from the device's iOS version, and fills the list. The list ends as Full when the
 * database file exists and NotExisted otherwise.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System;

    internal sealed class LoadSMSAttachmentListTask : AsyncTask
    {
        private AttachmentList owner;

        private bool forceReload;

        public LoadSMSAttachmentListTask(AttachmentList owner, bool forceReload, SyncCompletedHandler completed, object userState)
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

            var device = owner.SmsItem.Thread.Owner.Device;
            var message = owner.SmsItem;

            IncStep();
            var contactManager = device.ContactManager;
            contactManager.EnsureLoad(this);

            using (var db = SMSUtils.GetSMSDB(device.Version, device.BackupDiretoryInfo.SMSDBFullPath))
            {
                if (db.Exists)
                {
                    var attachments = db.GetAttachments(message, device.BackupDiretoryInfo.FilePath);
                    foreach (var ar in attachments)
                    {
                        var att = new Attachment(message, ar);
                        owner.ListAdd(att);
                        att.AcceptChanges();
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

            // Because && short-circuits, base.OnWork runs only when success is true; a missing
            // database returns false without calling it.
            return success && base.OnWork(workUserState);
        }
    }
}
