/*
 * Copies one stream into another in fixed-size chunks and reports through an IProgress target.
 * That target both holds the result and error text and gives the cancel flag and lock. Excute
 * resets the result to Success, copies until the source is exhausted or cancellation is seen, and
 * reports percentages only when they rise. If invokeComplete is true, it also fires completion on
 * the target and calls the optional callback.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.IO;
    using ITAll;
    using ZALRELIN.Device.IOS;
    using ZALRELIN.Device.iTunesBackupDevice.Serialization;
    using ZALRELIN.Device.iTunesBackupDevice.Utility;
    using ZALRELIN.Serialization;
    using System.Diagnostics;

    /// <summary>
    /// 字节流拷贝器
    /// </summary>
    public class StreamProcessCopyer
    {
        /// <summary>
        /// 源流
        /// </summary>
        private Stream srcStream;
        /// <summary>
        /// 目标流
        /// </summary>
        private Stream destStream;

        /// <summary>
        /// 进度管理器
        /// </summary>
        private IProgress progress;

        /// <summary>
        /// 完成回调
        /// </summary>
        private SyncCompletedHandler complete;

        /// <summary>
        /// 缓冲区大小
        /// </summary>
        private int bufferSize;

        /// <summary>
        /// When false, the owner of the progress object must fire completion itself, as
        /// ReadStreamFileAsyncTask does.
        /// </summary>
        private bool invokeComplete = true;


        /// <summary>
        /// The streams and progress are required. complete may be null, in which case no callback
        /// is made.
        /// </summary>
        public StreamProcessCopyer(Stream srcStream, Stream destStream,IProgress progress,
            SyncCompletedHandler complete, int bufferSize,bool invokeComplete)
        {
            if (srcStream == null)
            {
                throw new ArgumentNullException("srcStream");
            }

            if (destStream == null)
            {
                throw new ArgumentNullException("destStream");
            }

            if (progress == null)
            {
                throw new ArgumentNullException("controller");
            }

            if (bufferSize <= 0)
            {
                // A zero or negative buffer size is rejected here, before any buffer is allocated.
                throw new ArgumentNullException("bufferSize");
            }

            this.srcStream = srcStream;
            this.destStream = destStream;
            this.progress = progress;
            this.complete = complete;
            this.bufferSize = bufferSize;
            this.invokeComplete = invokeComplete;
        }

        public StreamProcessCopyer(Stream srcStream, Stream destStream, IProgress progress,
            SyncCompletedHandler complete, int bufferSize)
            :this(srcStream,destStream,progress,complete,bufferSize, true)
        {
        }      

        /// <summary>
        /// 执行拷贝
        /// </summary>
        public void Excute()
        {
            // Resetting first means a later error or abort overwrites Success, and a clean run
            // leaves it as Success.
            this.progress.SyncResult = SyncResult.Success;
            this.progress.ErrorText = string.Empty;
            byte[] buffer = new byte[this.bufferSize];
            int readed;
            int percent = 0;
            long totalReaded = 0;

            try
            {
                //循环读取/写入
                long totalLength = srcStream.Length;
                // Reading the source Length needs a seekable stream. If it throws, the catch below
                // records SyncError.
                while ((readed = srcStream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    totalReaded += readed;
                    // The abort check comes after a read and before its write, so the chunk read
                    // when abort is seen is dropped. The lock is the progress object's SyncRoot,
                    // which Cancel also takes.
                    lock (this.progress.SyncRoot)
                    {
                        if (this.progress.UserAbort)
                        {
                            this.progress.SyncResult = SyncResult.UserAbort;                            
                            break;
                        }
                    }
                    destStream.Write(buffer, 0, readed);

                    // 上报进度
                    int calcPercent = Math.Min((int)((double)totalReaded / totalLength * 100), 100);
                    if (calcPercent > percent)
                    {
                        this.progress.OnProgress(calcPercent);
                        percent = calcPercent;
                    }

                }

                //刷新输出数据流
                destStream.Flush();                
            }
            catch (Exception ex)
            {
                // Read or write failures are logged and turned into SyncError with a fixed message
                // instead of being rethrown.
                Loger.WriteLine(string.Format("Stream Copy Exception:{0}",ex.Message), LogerLevel.Debug);
                this.progress.SyncResult = SyncResult.SyncError;
                progress.ErrorText = "Read Stream or Write Error";
            }

            // Completion runs after both success and failure, in this order: the 100 percent
            // report, then the target's completion, then the callback with this copier as sender.
            if (this.invokeComplete)
            {
                this.progress.OnProgress(100);

                this.progress.FireComplete();

                if (complete != null)
                {
                    complete(this, new SyncCompletedEventArgs(null, this.progress.SyncResult,
                                     0, this.progress.ErrorText));
                }
            }                   
        }
    }
}
