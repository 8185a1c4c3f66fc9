/*
 * Copies a file from disk into a caller-supplied stream as an executable task. OnExecute checks
 * that the file exists, then runs a StreamProcessCopyer with this task as its progress and cancel
 * target. It then fires completion itself once.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System.IO;
    using ITAll;
    using ZALRELIN.Device.iTunesBackupDevice.Serialization;

    public class ReadStreamFileAsyncTask : AsyncExecuteTask
    {
        private Stream destStream;
        private string filePath;

        public ReadStreamFileAsyncTask(string filePath, Stream destStream, SyncCompletedHandler completed,
            object sender, object userState)
            : base(sender, userState, completed)
        {
            this.filePath = filePath;
            this.destStream = destStream;
        }

        protected override void OnExecute()
        {
            // A missing file ends the task right away with SyncError and a message naming the
            // path.
            if (!System.IO.File.Exists(this.filePath))
            {
                this.syncResult = SyncResult.SyncError;
                this.errorText = string.Format("File : {0} do not Exsist", this.filePath);
                FireComplete();
                return;
            }

            try
            {
                using (Stream srcStream = System.IO.File.Open(this.filePath, FileMode.Open, FileAccess.Read))
                {
                    // The buffer is 64 KiB. invokeComplete is false, so the copier does not fire
                    // completion and this method's own FireComplete is the only one. Passing this
                    // task lets a Cancel stop the copy through UserAbort.
                    StreamProcessCopyer coper = new StreamProcessCopyer(srcStream, this.destStream, 
                        this,null,64 * 1024,false);
                    // The copier sets SyncResult itself: Success, or its error or UserAbort,
                    // which it records without throwing.
                    coper.Excute();
                }
            }
            catch
            {
                // A failure to open the file keeps the earlier errorText and only marks the
                // result.
                this.syncResult = SyncResult.SyncError;
            }

            // FireComplete does nothing if isCompleted is already set, for example after a Cancel,
            // so waiters are released once.
            FireComplete();
        }
    }
}
