using System;
using System.IO;

namespace A
{
    internal class CRG
    {
        private Stream receiveStream;
        private Stream sendStream;
        private JKG asyncResult;
        private ZALRELIN.Device.SyncCompletedHandler completed;
        private int bufferSize;
        private bool notifyCompletion = true;
        public const int ul = 1048576;
        public CRG(Stream receiveStream, Stream sendStream, JKG asyncResult, ZALRELIN.Device.SyncCompletedHandler completed, int bufferSize, bool notifyCompletion)
        {
            if (receiveStream == null)
            {
                throw new ArgumentNullException("stmRecv");
            }
            if (sendStream == null)
            {
                throw new ArgumentNullException("stmSend");
            }
            if (asyncResult == null)
            {
                throw new ArgumentNullException("asyncResult");
            }
            // bufferSize must be positive because it sets the size of the read buffer allocated in
            // I.
            if (bufferSize <= 0)
            {
                throw new ArgumentNullException("bufferSize");
            }
            this.receiveStream = receiveStream;
            this.sendStream = sendStream;
            this.asyncResult = asyncResult;
            this.completed = completed;
            this.bufferSize = bufferSize;
            this.notifyCompletion = notifyCompletion;
        }

        public CRG(Stream receiveStream, Stream sendStream, JKG asyncResult, ZALRELIN.Device.SyncCompletedHandler completed, int bufferSize)
            : this(receiveStream, sendStream, asyncResult, completed, bufferSize, true)
        {
        }

        public void I()
        {
            // The status starts as IHK.Z with an empty message; only the cancel and exception
            // paths below overwrite them.
            this.asyncResult.SC = IHK.Z;
            this.asyncResult.CB = string.Empty;
            byte[] array = new byte[this.bufferSize];
            int count;
            int lastPercent = 0;
            long sent = 0L;
            try
            {
                // Length is read once before copying starts, so the stream must support Length; if
                // it throws, nothing is copied and the catch below records the error.
                long length = this.receiveStream.Length;
                while ((count = this.receiveStream.Read(array, 0, array.Length)) > 0)
                {
                    sent += (long)count;
                    // The stop flag is checked after each read but before the write, so the chunk
                    // just read is dropped and the loop ends with status IHK.FL.
                    lock (this.asyncResult.QC)
                    {
                        if (this.asyncResult.PC)
                        {
                            this.asyncResult.SC = IHK.FL;
                            break;
                        }
                    }
                    this.sendStream.Write(array, 0, count);
                    // Example: for a length of 1,000,000 and a 65,536-byte buffer, the first chunk
                    // gives 6. Math.Min caps the value at 100 if more bytes arrive than Length
                    // reported.
                    int percent = Math.Min((int)((double)sent / (double)length * 100.0), 100);
                    if (percent > lastPercent)
                    {
                        this.asyncResult.JC(percent);
                        lastPercent = percent;
                    }
                }
                this.sendStream.Flush();
            }
            catch (Exception ex)
            {
                VPK.I(string.Format("BUFFER_SEND_STREAM EXCEPTION: {0}!!", ex.Message), UPK.Error);
                this.asyncResult.SC = IHK.I;
                this.asyncResult.CB = ex.Message;
            }
            // This runs after success, cancel or failure alike, so listeners always receive 100
            // and the final status.
            if (this.notifyCompletion)
            {
                this.asyncResult.JC(100);
                this.asyncResult.OC();
                if (this.completed != null)
                {
                    this.completed(this, new ZALRELIN.Device.SyncCompletedEventArgs(null, this.asyncResult.SC, 0, this.asyncResult.CB));
                }
            }
        }
    }
}
