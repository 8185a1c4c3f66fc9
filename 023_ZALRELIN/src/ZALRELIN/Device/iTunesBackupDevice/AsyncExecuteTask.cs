namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Threading;
    using ITAll;
    using ZALRELIN.Device.iTunesBackupDevice.Serialization;

    /// <summary>
    /// 异步任务
    /// </summary>
    public class AsyncExecuteTask : ICmdAsyncTask, IDisposable, IAsyncTask, ICommand, IProgress, IAsyncResult, ITaskProgresser
    {
        /// <summary>
        /// 拥有者
        /// </summary>
        protected object owner;

        /// <summary>
        /// 完成事件
        /// </summary>
        protected SyncCompletedHandler complete;

        protected SyncResult syncResult;

        protected string errorText = string.Empty;

        private int errorCode;

        private int progressPercentage;

        private object asyncState;

        /// <summary>
        /// 已经完成
        /// </summary>
        private bool isCompleted;

        /// <summary>
        /// 任务已经开始执行
        /// </summary>
        private bool executed;
        // 指示任务是否已经被用户取消
        private bool isCancelled;

        /// <summary>
        /// 完成事件处理
        /// </summary>
        protected ManualResetEvent resetEvent;

        /// <summary>
        /// 线程安全
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// The ProgressChangedEventHandler delegate that represents the method to run when the asynchronous operation reports progress notifications.
        /// </summary>
        public event ProgressChangedEventHandler ProgressChanged;

        /// <summary>
        /// The EventHandler delegate that represents the method to run when the asynchronous operation completes.
        /// </summary>
        public event EventHandler Complete;

        /// <summary>
        /// The EventHandler delegate that represents the method to run when the asynchronous operation executing.
        /// </summary>
        public event EventHandler Executing;

        /// <summary>
        /// The EventHandler delegate that represents the method to run when the asynchronous operation executed.
        /// </summary>
        public event EventHandler Executed;

        /// <summary>
        /// Ties the task to an owner and a completion callback. The callback receives the owner as
        /// its sender when the task completes.
        /// </summary>
        public AsyncExecuteTask(object owner, object asyncState, SyncCompletedHandler complete)
            : this(asyncState)
        {
            this.owner = owner;
            this.complete = complete;
        }

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="asyncState"></param>
        public AsyncExecuteTask(object asyncState)
        {
            // Only the state object is stored here, so both owner and callback stay null and no
            // completion callback is raised.
            this.asyncState = asyncState;
        }

        /// <summary>
        /// 任务执行结果
        /// </summary>
        public SyncResult SyncResult
        {
            get
            {
                return syncResult;
            }

            set
            {
                syncResult = value;
            }
        }

        /// <summary>
        /// 错误反馈
        /// </summary>
        public string ErrorText
        {
            get
            {
                return errorText;
            }

            set
            {
                errorText = value;
            }
        }

        /// <summary>
        /// 错误码
        /// </summary>
        public int ErrorCode
        {
            get
            {
                return errorCode;
            }

            set
            {
                errorCode = value;
            }
        }

        /// <summary>
        /// 等待事件
        /// </summary>
        public WaitHandle AsyncWaitHandle
        {
            get
            {
                // The event is created lazily under the lock so that two waiters never get
                // different handles.
                lock (this.syncRoot)
                {
                    if (resetEvent == null)
                    {
                        resetEvent = new ManualResetEvent(false);
                        // If the task finished before anyone asked for the handle, the handle must
                        // start signalled, or a later WaitOne would block forever.
                        if (isCompleted)
                        {
                            resetEvent.Set();
                        }
                    }

                    return resetEvent;
                }
            }
        }

        /// <summary>
        /// 接口的实现，暂时无用
        /// </summary>
        public bool CompletedSynchronously
        {
            get
            {
                lock (this.syncRoot)
                {
                    // Reports the same flag as IsCompleted; the task keeps no separate record of
                    // synchronous completion.
                    return isCompleted;
                }
            }
        }

        /// <summary>
        /// 已经完成
        /// </summary>
        public bool IsCompleted
        {
            get
            {
                lock (this.syncRoot)
                {
                    return isCompleted;
                }
            }
        }

        /// <summary>
        /// 用户中断任务
        /// </summary>
        public bool UserAbort
        {
            get
            {
                // True after Cancel, or after a copy loop has set SyncResult to UserAbort on its
                // own.
                return isCancelled || syncResult == SyncResult.UserAbort;
            }
        }

        /// <summary>
        /// 任务状态
        /// </summary>
        public object AsyncState
        {
            get
            {
                return asyncState;
            }
        }

        /// <summary>
        /// 线程同步对象
        /// </summary>
        public object SyncRoot
        {
            get { return syncRoot; }
        }

        /// <summary>
        /// 任务执行进度
        /// </summary>
        public int ProgressPercentage
        {
            get
            {
                // Once completed, this always reads 100, whatever the last stored percentage was.
                return IsCompleted ? 100 : progressPercentage;
            }
        }

        /// <summary>
        /// 未支持
        /// </summary>
        public bool IsSuccessCompleted
        {
            // Callers must not read this member; it throws on every access.
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 未支持
        /// </summary>
        public bool IsCancelled
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// 释放，关闭事件
        /// </summary>
        ~AsyncExecuteTask()
        {
            // The finalizer passes false, so the wait handle is not closed here; only Dispose
            // releases it.
            this.Dispose(false);
        }

        #region 接口实现
                       
        /// <summary>
        /// 接口的实现
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            // After an explicit Dispose there is nothing left for the finalizer to do.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// 资源释放, 关闭事件
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (resetEvent != null)
                {
                    // The field is set back to null, so a later AsyncWaitHandle call creates a
                    // new, unsignalled event.
                    resetEvent.Close();
                    resetEvent = null;
                }
            }
        }

        /// <summary>
        /// 接口的实现
        /// </summary>
        public void Execute()
        {
            // This flag is reset outside the lock, while the executed flag below is set inside it.
            isCompleted = false;
            lock (this.syncRoot)
            {
                executed = true;
            }

            // 执行任务
            if (!UserAbort)
            {
                try
                {
                    // The Executing, execute and Executed steps run in this order. An exception in
                    // any of them skips the rest, and executed stays true.
                    OnExecuting(EventArgs.Empty);
                    OnExecute();
                    OnExecuted(EventArgs.Empty);

                    lock (this.syncRoot)
                    {
                        executed = false;
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are recorded as a failed result and never rethrown. Completion is
                    // fired here unless OnExecute already fired it, so waiters are released.
                    this.errorText = ex.Message;
                    this.syncResult = SyncResult.Failed;
                    Trace.WriteLine(
                        "AsyncExecuteTask execute exception: " + ex.Message);
                    Trace.Write(ex.StackTrace);
                    FireComplete();
                }
            }
        }

        /// <summary>
        /// 任务执行 - executing..
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnExecuting(EventArgs e)
        {
            if (Executing != null)
            {
                Executing(this, e);
            }
        }

        /// <summary>
        /// 任务结束执行- executed
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnExecuted(EventArgs e)
        {
            if (Executed != null)
            {
                Executed(this, e);
            }
        }

        /// <summary>
        /// 空实现，具体的任务执行
        /// </summary>
        protected virtual void OnExecute()
        {           
        }

        /// <summary>
        /// 上报进度
        /// </summary>
        /// <param name="percent"></param>
        public void OnProgress(int percent)
        {
        }

        /// <summary>
        /// 上报进度
        /// </summary>
        /// <param name="percent"></param>
        protected void OnProgress(int percent, object userState)
        {
        }

        /// <summary>
        /// 接口的实现
        /// </summary>
        public virtual void Cancel()
        {
            // The same lock the copy loop takes before it checks UserAbort, so cancellation and a
            // chunk's abort check never interleave.
            lock (this.SyncRoot)
            {
                // A task that has already finished cannot be cancelled; its result stays as it
                // was.
                if (!isCompleted)
                {
                    // 改变状态
                    isCancelled = true;
                    syncResult = SyncResult.UserAbort;
                    errorText = "UserAbort";

                    // 执行完成
                    FireComplete();
                }
            }
        }

        /// <summary>
        /// 任务等待
        /// </summary>
        /// <returns></returns>
        public bool WaitDone()
        {
            // A timeout of -1 waits with no time limit.
            return WaitDone(-1);
        }

        /// <summary>
        /// 任务等待
        /// </summary>
        /// <param name="millisecondsTimeout"></param>
        /// <returns></returns>
        public bool WaitDone(int millisecondsTimeout)
        {
            // 得到事件
            if (!isCompleted)
            {
                WaitHandle handle = AsyncWaitHandle;
                // The wait result is ignored. After a timeout, the current SyncResult is still
                // returned, so false can mean either not finished or failed.
                handle.WaitOne(millisecondsTimeout, false);
            }

            // 返回结果
            return syncResult == SyncResult.Success;
        }

        /// <summary>
        /// 执行完成, 完成事件
        /// </summary>
        public void FireComplete()
        {
            // This guard stops a second call from raising events again. It is checked without the
            // lock, so only Cancel's call is serialized.
            if (!isCompleted)
            {
                isCompleted = true; // 设备已经完成
                // The base OnProgress does nothing, so no progress event is raised here.
                OnProgress(100);
                OnComplete(EventArgs.Empty);

                // 发出消息
                SyncCompleted(new SyncCompletedEventArgs(asyncState, null, syncResult, errorCode, errorText, null, 100, null));

                if (resetEvent != null)
                {
                    // The handle is set only if one was already created; otherwise AsyncWaitHandle
                    // sets it on creation.
                    resetEvent.Set();
                }
            }
        }

        /// <summary>
        /// 执行完成, 完成事件
        /// </summary>
        protected virtual void SyncCompleted(SyncCompletedEventArgs e)
        {
            if (complete != null)
            {
                complete(owner, e);
            }
        }

        /// <summary>
        /// 执行完成, 完成事件
        /// </summary>
        protected virtual void OnComplete(EventArgs e)
        {
            if (Complete != null)
            {
                Complete(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
