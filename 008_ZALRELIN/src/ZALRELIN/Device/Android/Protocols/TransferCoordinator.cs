/*
 * Runs file transfers to and from an Android device through two independent channels, one for
 * sends and one for receives. Each channel has a locked queue and one background thread that runs
 * items one at a time in queue order. The Add methods wrap paths or streams in transfer items and
 * give them to a channel, which queues them, hosts them on this coordinator, and wakes or starts
 * its thread. On a session disconnect or on Dispose, both channels fail their queued items and
 * cancel the running one; Dispose also joins the threads and makes the channels reject new items.
 */
namespace ZALRELIN.Device.Android.Protocols
{
    using System;
    using System.Collections;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Threading;

    using ZALRELIN.Device.Android.Protocols.Packets;

    class TransferCoordinator : IDisposable
    {
        AndroidDevice device;
        Session cmmdSession;
        TransferChannel sendChannel;
        TransferChannel receiveChannel;

        internal TransferCoordinator(AndroidDevice device)
        {
            this.device = device;
            this.cmmdSession = device.Session;

            this.sendChannel = new TransferChannel(this, "AndroidFileSendChannel");
            this.receiveChannel = new TransferChannel(this, "AndroidFileReceiveChannel");

            // After this subscription, a lost command session aborts both channels, failing queued
            // items and cancelling the running ones.
            this.cmmdSession.DisConnected += new EventHandler(this.cmmdSession_DisConnected);
        }

        internal AndroidDevice Device
        {
            get { return this.device; }
        }

        public Session CommandSession
        {
            get { return this.cmmdSession; }
            
        }

        public TransferQueue SendQueue
        {
            get { return this.sendChannel.TransferQueue; }
        }

        public TransferQueue ReceiveQueue
        {
            get { return this.receiveChannel.TransferQueue; }
        }

        void cmmdSession_DisConnected(object sender, EventArgs e)
        {
            this.sendChannel.AbortTransfer();
            this.receiveChannel.AbortTransfer();
        }

        ~TransferCoordinator()
        {
            // With disposing false, Dispose does nothing, so the finalizer touches no other
            // object.
            Dispose(false);
        }

        #region IDisposable Members

        public void Dispose()
        {
            Dispose(true);
            System.GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Aborting both channels first fails their queued items. Each channel's Dispose
                // then aborts again, which finds the queues empty, and clears and joins its
                // thread.
                this.sendChannel.AbortTransfer();
                this.receiveChannel.AbortTransfer();

                this.sendChannel.Dispose();
                this.receiveChannel.Dispose();
                this.cmmdSession = null;
            }
        }

        #endregion


        /// <summary>
        /// Opens the file read-only and passes the stream as owned by the item. If the file cannot
        /// be opened, the error is traced and null is returned instead of an exception, so callers
        /// must check for null.
        /// </summary>
        public SendTransferItem AddSendTask(string sourcePath, string destPath,
            SyncCompletedHandler completed, object userState)
        {
            //这里构造一个发送了流对象
            try
            {
                FileStream fs = new FileStream(sourcePath,
                    FileMode.Open, FileAccess.Read, FileShare.Read);

                return this.AddSendTask(fs, destPath, true, completed, userState);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                Trace.Flush();
                return null;
            }
        }

        public SendTransferItem AddSendTask(Stream sourceStream, string destPath, bool ownedSourceStream,
            SyncCompletedHandler completed, object userState)
        {
            SendTransferItem sendItem = new SendTransferItem(sourceStream, destPath, ownedSourceStream,
                completed, userState);

            return this.AddSendTask(sendItem);
        }

        /// <summary>
        /// Returns the concrete SendMediaTransferItem rather than the base type that the
        /// AddSendTask overloads return.
        /// </summary>
        public SendMediaTransferItem AddMediaFileTask(Stream sourceStream, string destPath, bool ownedSourceStream,
            SyncCompletedHandler completed, object userState)
        {
            SendMediaTransferItem sendItem = new SendMediaTransferItem(sourceStream, destPath, ownedSourceStream,
                completed, userState);

            this.AddSendTask(sendItem);
            return sendItem;
        }

        public SendTransferItem AddSendTask(SendTransferItem transferItem)
        {
            this.sendChannel.StartTransferItem(transferItem);
            return transferItem;
        }

        public bool RemoveSendTask(TransferItem item)
        {
            // Removing a queued item also unhosts it; if the item is not queued but is the one now
            // running on the send thread, it is cancelled instead. An item that has already
            // finished gives false.
            bool ret = this.sendChannel.TransferQueue.Remove(item);
            if (ret)
                return ret;
            if (this.sendChannel.IsTransing(item))
            {
                item.Cancel();
                ret = true;
            }
            return ret;
        }

        public ReceiveTransferItem AddReceiveFileTask(string sourcePath, string destPath,
            SyncCompletedHandler completed, object userState)
        {
            // The item may already be failed because its file could not be opened; it is still
            // queued, and its OnWork skips the transfer.
            ReceiveFileTransferItem item =
                new ReceiveFileTransferItem(sourcePath, destPath, completed, userState);

            this.receiveChannel.StartTransferItem(item);
            return item;
        }

        public ReceiveTransferItem AddReceiveTask(string sourcePath, Stream destStream, bool ownedDestStream,
            SyncCompletedHandler completed, object userState)
        {
            ReceiveTransferItem item =
                new ReceiveTransferItem(sourcePath, destStream, ownedDestStream, completed, userState);

            this.receiveChannel.StartTransferItem(item);
            return item;
        }

        public ReceiveThumbnailItem AddReceiveThumbnailTask(int sourceFileId, Size thumbSize,
            string sourcePath, Stream destStream, bool ownedDestStream, ThumbnailType thumbnailType, 
            SyncCompletedHandler completed, object userState)
        {
            ReceiveThumbnailItem item=new ReceiveThumbnailItem(sourceFileId, sourcePath, destStream, ownedDestStream, thumbnailType, thumbSize,
                completed, userState);

            this.receiveChannel.StartTransferItem(item);
            return item;
        }

        public bool CancelSendingItem()
        {
            // Cancels only the item now running; queued items still run afterwards. Returns false
            // when the channel is idle.
            return this.sendChannel.CancelTransingItem();
        }

        public bool CancelReceivingItem()
        {
            return this.receiveChannel.CancelTransingItem();
        }



        //消息队列
        public class TransferQueue : ICollection
        {
            /// <summary>
            /// Every TransferQueue member locks SyncRoot, which is exposed so that channels can
            /// hold the same lock across several calls (Monitor is reentrant). Enqueue hosts items
            /// on this coordinator; Remove and Clear unhost them; Dequeue does not.
            /// </summary>
            TransferCoordinator transferCdr;

            //内部队列本身不加锁
            Queue innerQueue;

            /// <summary>
            /// Taken once from the first inner queue. Remove swaps in a new Queue, but every member
            /// keeps locking this same object, so the lock stays the same across swaps.
            /// </summary>
            object root;

            public TransferQueue(TransferCoordinator transferCdr)
            {
                this.transferCdr = transferCdr;
                this.innerQueue = new Queue();
                this.root = this.innerQueue.SyncRoot;
            }

            // Thread safe members
            public int Count
            {
                get
                {
                    object syncRoot = this.root;
                    Monitor.Enter(syncRoot);
                    try
                    {
                        return this.innerQueue.Count;
                    }
                    finally
                    {
                        Monitor.Exit(syncRoot);
                    }
                }
            }

            public bool IsSynchronized
            {
                get
                {
                    return true;
                }
            }

            public object SyncRoot
            {
                get
                {
                    return this.root;
                }
            }

            public void Clear()
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    // Items are copied out before clearing so that each one can still be unhosted,
                    // all while the lock is held.
                    Array clone = this.innerQueue.ToArray();
                    this.innerQueue.Clear();

                    foreach (TransferItem item in clone)
                    {
                        item.UnHostIt();
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public object Clone()
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    // A shallow copy, which can be enumerated after the lock is released without
                    // seeing later changes.
                    return this.innerQueue.Clone();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public bool Remove(TransferItem obj)
            {
                bool ret = false;
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    // Rebuilds the queue without obj, keeping the order of the others and
                    // comparing by reference. Every occurrence goes, but UnHostIt runs once: [A,
                    // B, A, C] with Remove(A) becomes [B, C] and returns true.
                    Queue newQueue = new Queue();
                    while (this.innerQueue.Count > 0)
                    {
                        object item = this.innerQueue.Dequeue();
                        if (item != obj)
                        {
                            newQueue.Enqueue(item);
                        }
                        else
                        {
                            ret = true;
                        }
                    }

                    this.innerQueue = newQueue;
                    if (ret)
                    {
                        obj.UnHostIt();
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }

                return ret;
            }

            public bool Contains(TransferItem obj)
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    return this.innerQueue.Contains(obj);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public TransferItem Dequeue()
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    // An empty Queue throws InvalidOperationException here, so callers test Count
                    // under the same lock before dequeuing.
                    return (TransferItem)this.innerQueue.Dequeue();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public void Enqueue(TransferItem obj)
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    this.innerQueue.Enqueue(obj);
                    // The item is hosted on the coordinator inside the lock, right after it is
                    // queued.
                    obj.HostIt(this.transferCdr);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public TransferItem Peek()
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    // Throws InvalidOperationException when the queue is empty, as Dequeue does.
                    return (TransferItem)this.innerQueue.Peek();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public void CopyTo(Array array, int index)
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    this.innerQueue.CopyTo(array, index);
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            public IEnumerator GetEnumerator()
            {
                object syncRoot = this.root;
                Monitor.Enter(syncRoot);
                try
                {
                    // The lock covers only creating the enumerator; iteration runs after it is
                    // released.
                    return this.innerQueue.GetEnumerator();
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }


        //传输通道,异步操作
        public class TransferChannel : IDisposable
        {
            /// <summary>
            /// Used as the worker thread's name.
            /// </summary>
            string channelName;
            private TransferCoordinator coord;
            TransferQueue transferQueue;
            Thread transferThread;
            AutoResetEvent transferEvent;
            /// <summary>
            /// The item whose DoWork is running on the worker thread, or null between items;
            /// IsTransing and CancelTransingItem read it without a lock.
            /// </summary>
            TransferItem transingItem;
            /// <summary>
            /// Set by Dispose. After that, StartTransferItem fails new items and both worker loops
            /// exit at their next check.
            /// </summary>
            bool terminated;

            public TransferChannel(TransferCoordinator coord, string channelName)
            {
                this.coord = coord;
                this.channelName = channelName;
                // The worker thread and its event are created only when StartTransferItem first
                // queues an item.
                this.transferQueue = new TransferQueue(coord);
            }

            public TransferQueue TransferQueue
            {
                get { return this.transferQueue; }
            }

            #region IDisposable Members

            public void Dispose()
            {
                this.Dispose(true);
            }

            protected void Dispose(bool disposing)
            {
                // Set first so that an item started during disposal is failed rather than queued.
                this.terminated = true;
                if (disposing)
                {
                    this.AbortTransfer();
                }

                // Unhosts anything still queued; after AbortTransfer, the queue is normally empty
                // here.
                this.transferQueue.Clear();

                EventWaitHandle evt = this.transferEvent;
                if (this.transferThread != null)
                {
                    Thread thrd = this.transferThread;
                    this.transferThread = null;
                    this.terminated = true;

                    if (thrd.IsAlive)
                    {
                        // Set wakes a thread blocked in WaitOne; with terminated true, its loops
                        // exit, and Join waits until the running DoWork has returned.
                        bool ret = evt.Set();

                        thrd.Join();

                        ret = evt.Reset();
                    }
                }

                evt = this.transferEvent;
                if (evt != null)
                {
                    this.transferEvent = null;
                    // The event is closed only after the join, so the worker never waits on a
                    // closed handle.
                    evt.Close();
                }
            }

            #endregion

            public void AbortTransfer()
            {
                // Queued items are failed one by one under the queue lock, so no item can be added
                // or taken halfway through. They are not unhosted here.
                object syncRoot = this.transferQueue.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    while (this.transferQueue.Count > 0)
                    {
                        TransferItem item = this.transferQueue.Dequeue();
                        item.DoFail();
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }

                EventWaitHandle evt = this.transferEvent;
                if (evt != null)
                {
                    // Wakes the worker, which finds the queue empty and goes back to waiting.
                    evt.Set();
                }

                // The running item is cancelled after the lock is released; the worker still
                // finishes its DoWork call before the next item.
                this.CancelTransingItem();
            }

            public void StartTransferItem(TransferItem item)
            {
                object syncRoot = this.transferQueue.SyncRoot;
                Monitor.Enter(syncRoot);
                try
                {
                    // The terminated check and the enqueue share the queue lock, so an item
                    // accepted here is seen by AbortTransfer, which drains under the same lock.
                    if (!this.terminated)//检查下通道是否已经终止
                    {
                        this.transferQueue.Enqueue(item);
                        this.InitThread();
                    }
                    else
                    {
                        item.DoFail();
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }

            /// <summary>
            /// Called with the queue lock held. Creates the event once, and starts a new worker
            /// when none exists or the previous one has exited.
            /// </summary>
            void InitThread()
            {
                if (this.transferEvent == null)
                {
                    this.transferEvent = new AutoResetEvent(false);
                }

                if (this.transferThread == null || !this.transferThread.IsAlive)
                {
                    this.transferThread = new Thread(new ThreadStart(this.TransferThreadProc));
                    this.transferThread.Name = this.channelName;
                    this.transferThread.IsBackground = true;
                    this.transferThread.Start();
                }

                bool ret = this.transferEvent.Reset();
                // The event is left signalled so the worker wakes. If A is running when B is
                // queued, the worker takes B right after A in its inner loop. The leftover signal
                // then wakes it once more to find an empty queue and wait again.
                this.transferEvent.Set();
            }

            /// <summary>
            /// The outer loop waits for a signal, and the inner loop drains the queue. The lock is
            /// held only for each dequeue, so DoWork runs without it and new items can be queued
            /// meanwhile; one thread keeps the items in order.
            /// </summary>
            void TransferThreadProc()
            {
                try
                {
                    while (!this.terminated && this.transferEvent.WaitOne())
                    {
                        while (!this.terminated)
                        {
                            TransferItem item = null;
                            lock (this.transferQueue.SyncRoot)
                            {
                                if (this.transferQueue.Count > 0)
                                {
                                    item = this.transferQueue.Dequeue();
                                }
                            }
                            if (item == null)
                            {
                                break;
                            }

                            this.transingItem = item;
                            try
                            {
                                item.DoWork(null);
                            }
                            catch (Exception ex)
                            {
                                // An exception from one item is traced, and the loop moves on to
                                // the next item.
                                Trace.WriteLine(string.Format("File Channel happend Exception {0}", ex.Message));
                            }
                            finally
                            {
                                this.transingItem = null;
                            }
                        }

                        //此处改为了只考虑一个独立的线程执行，以保证消息不会出现乱序
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("File Channel happend Exception {0}", ex.Message));
                }

                // Clears the field so that the next InitThread starts a fresh thread; when Dispose
                // is joining, it has already cleared it.
                this.transferThread = null;
            }

            public bool IsTransing(TransferItem item)
            {
                // Compares by reference against the running item; false between items.
                return object.ReferenceEquals(item, this.transingItem);
            }

            public bool CancelTransingItem()
            {
                // Read once into a local so that the worker clearing the field at the same moment
                // cannot cause a null dereference; true is returned even if the item finishes just
                // then.
                TransferItem item = this.transingItem;
                if (item != null)
                {
                    item.Cancel();
                    return true;
                }

                return false;
            }
        }
    }
}
