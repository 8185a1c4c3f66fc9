/*
 * Receives a device file into a local file. The constructor opens the destination for exclusive
 * writing; if that fails, it stores the error and marks the item failed instead of throwing, and
 * OnWork then skips the transfer. When the destination stream is disposed after a failed or
 * cancelled transfer, the file at destPath is deleted. OnCompleted disposes the stream before the
 * base completion handling runs.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.Diagnostics;
    using System.IO;

    class ReceiveFileTransferItem : ReceiveTransferItem
    {
        Exception createException;

        protected string destPath;

        public ReceiveFileTransferItem(string sourcePath, string destPath,
            SyncCompletedHandler completed, object userState)
            : base(sourcePath, null, true, completed, userState)
        {
            try
            {
                // FileMode.Create empties an existing file. The stream uses a 2097152-byte (2 MiB)
                // buffer and is hinted for sequential access.
                this.destStream
                    = new FileStream(destPath,
                        FileMode.Create, FileAccess.Write, FileShare.None, 2097152, FileOptions.SequentialScan);
            }
            catch (Exception ex)
            {
                this.createException = ex;

                this.ErrorText = ex.Message;
                this.Failed();
            }

            // Assigned even when opening failed, so DestPath and the cleanup in DisposeDestStream
            // still refer to the requested path.
            this.destPath = destPath;
        }

        public string DestPath
        {
            get { return this.destPath; }
        }

        protected override void DisposeDestStream()
        {
            base.DisposeDestStream();

            if (this.State == TransferState.Failed || this.State == TransferState.Cancelled)
            {
                try
                {
                    //这里需要将当前无效的路径进行清空
                    if (File.Exists(this.destPath))
                    {
                        File.Delete(this.destPath);
                    }
                }
                catch (Exception ex)
                {
                    // A failed delete is only traced, so disposal and completion carry on.
                    Trace.WriteLine("Delete Receivced file error:" + ex.Message);
                }
            }
        }

        protected override void OnWork(object args)
        {
            // Both checks are needed: a failure recorded by the constructor, or a state set to
            // Failed later, skips the base transfer.
            if (this.createException == null && this.State != TransferState.Failed)
            {
                base.OnWork(args);
            }
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            this.DisposeDestStream();
            base.OnCompleted(e);
        }
    }
}
