/*
 * Defines the task states and the base task that holds a task's outcome: success and cancel flags,
 * error details, last progress percent and completion handlers. Complete flips the completed flag
 * once under the shared lock, runs the completion handlers, then signals the wait handle, so
 * waiters wake only after handlers ran. Cancel marks the task cancelled and completes it at once
 * only when it is synchronous or not yet started; otherwise the running work must complete it.
 * WaitDone blocks on the handle and reports whether the task completed successfully, not whether
 * the wait timed out.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
	/// <summary>
	/// 异步操作状态
	/// </summary>
	public enum AsyncTaskState
	{
		/// <summary>
		/// 初始化完成
		/// </summary>
		None = 0,
		/// <summary>
		/// 等待操作线程
		/// </summary>
		Waiting = 1,
		/// <summary>
		/// 正在操作
		/// </summary>
		Working = 2,			
		/// <summary>
		/// 操作已完成
		/// </summary>
		Completed = 3,
		/// <summary>
		/// Derived work code moves to End after the completion handlers have run.
		/// </summary>
		End=4,
		/// <summary>
		/// Alias with the same value as Working, so the two compare equal.
		/// </summary>
		Running = Working,
	}
	/// <summary>
	/// 异步操作基类
	/// </summary>
	public class BaseAsyncTask : AsyncResult, IAsyncTask2, A.IDeviceTask
	{
		#region fields

		/// <summary>
		/// Starts true, so a task succeeds unless Cancel, the SyncResult setter or a DoComplete
		/// call clears it.
		/// </summary>
		protected Boolean isSuccess = true;
		protected Boolean isCancelled = false;
		/// <summary>
		/// Overwritten by every progress report, lower values included.
		/// </summary>
		private int lastPercent = 0;

		internal int errorCode = 0;
		internal string errorText = null;
		internal Exception error = null;

		internal SyncCompletedHandler completed = null;
		private object syncObject = null;
		protected AsyncTaskState taskState = AsyncTaskState.None;
		#endregion

		#region init
		public BaseAsyncTask()
		{
		}
		public BaseAsyncTask(SyncCompletedHandler completed, object userState)
			: this()
		{
			this.completed = completed;
			this.userState = userState;
		}
		#endregion

		#region properties

		/// <summary>
		/// Success wins whenever isSuccess holds; otherwise Cancelled if the cancel flag is set,
		/// else Failed.
		/// </summary>
		public SyncResult SyncResult 
		{
			get
			{
				return this.isSuccess
					? SyncResult.Success
					: (this.isCancelled ? SyncResult.Cancelled : SyncResult.Failed);
			}
			set
			{
				switch (value)
				{
					case SyncResult.Cancelled:
						this.isCancelled = true;
						this.isSuccess = false;
						break;
					case SyncResult.Failed:
						this.isSuccess = false;
						break;
					// Timeout is not stored: it only clears isSuccess, so it reads back as Failed,
					// or Cancelled after a cancel.
					case SyncResult.Timeout:
						this.isSuccess = false;
						break;
					// Does not clear isCancelled, yet the getter still reads Success because
					// isSuccess is checked first.
					case SyncResult.Success:
						this.isSuccess = true;
						break;
				}
			}
		}

		public object SyncObject
		{
			get { return this.syncObject; }
			protected set { this.syncObject = value; }
		}

		public Boolean IsSuccess { get { return isSuccess; } protected set { this.isSuccess = value; } }
		/// <summary>
		/// Both flags are needed: a completed failure and an unfinished task both give false.
		/// </summary>
		public Boolean IsSuccessCompleted { get { return this.isCompleted && this.isSuccess; } }

		/// <summary>
		/// 异步处理当前进度
		/// </summary>
		public int LastPercent { get { return this.lastPercent; } }

		public Boolean IsCancelled { get { return isCancelled; } }

		/// <summary>What the task gives back: set by its work, else whether it succeeded.</summary>
		public virtual Object Result { get { return resultSet ? result : isSuccess; } set { result = value; resultSet = true; } }
		/// <summary>
		/// Setting Result, even to null, sets resultSet, after which Result returns the stored
		/// value instead of the success flag.
		/// </summary>
		private object result;
		private bool resultSet;

		public AsyncTaskState State { get { return this.taskState; } }

		/// <summary>文本信息，发生错误时描述错误</summary>
		public string ErrorText
		{
			get
			{
				// A missing text reads as an empty string.
				if (this.errorText == null)
				{
					return string.Empty;
				}
				return this.errorText;
			}
			set { this.errorText = value; }
		}

		/// <summary>错误代码</summary>
		public int ErrorCode
		{
			get { return this.errorCode; }
			set { this.errorCode = value; }
		}

		/// <summary>错误对象</summary>
		public Exception Error
		{
			get { return this.error; }
			protected set { this.error = value; }
		}
		#endregion

		#region event

		/// <summary>Ocurrs when the progress percent has changed</summary>
		public event System.ComponentModel.ProgressChangedEventHandler ProgressChanged;

		/// <summary>Ocurrs when operation is over, no matter success or fialure.</summary>
		public event SyncCompletedHandler Completed
		{
			add
			{
				// Under the same lock Complete uses to set isCompleted, each handler is either
				// stored before completion or called right here with the current outcome, never
				// lost.
				lock (invokeSyncObject)
				{
					if (!this.isCompleted)
						completed += value;
					else if (value != null)
						value(this, GetCompltedEventArgs(this.isSuccess));
				}
			}
			remove { completed -= value; }
		}

		public event EventHandler Canceling;
		
		public event EventHandler Waiting;
		#endregion

		#region dispose
		/// <summary>Release all resources used by this object.</summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// An unfinished task is cancelled before the base class closes its wait handle.
				if (!this.isCompleted)
				{
					this.Cancel();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Cancel
		/// <summary>Cancel the async operation</summary>      
		public virtual void Cancel()
		{
			// Acts only once and only before completion. For a synchronous or unstarted task it
			// completes at once; a running asynchronous task just gets the flag and its work must
			// complete it. Canceling handlers run before completion.
			if (!this.IsCompleted)
			{
				if (!this.isCancelled)
				{
					this.isCancelled = true;
					this.isSuccess = false;
					OnCanceling(EventArgs.Empty);
					if ((this.synchronous == true) || (this.taskState == AsyncTaskState.None))
					{
						this.Complete();
					}
				}
			}
		}
		#endregion

		#region methods

		/// <summary>Blocks the current thread until the current timeout interval elapses 
		/// or cancelled by user.</summary>
		/// <overloads>Suspends the current thread for a specified time.</overloads>
		/// <param name="millisecondsTimeout">The number of milliseconds for which the thread 
		/// is suspended. If the value of the millisecondsTimeout argument is 0, the thread 
		/// relinquishes the remainder of its time slice to any thread of equal priority that 
		/// is ready to run. If there are no other threads of equal priority that are ready 
		/// to run, execution of the current thread is not suspended.</param>
		public void Sleep(int millisecondsTimeout)
		{
			// Short or negative times take one wait, so -1 waits until done. Longer times wait in
			// 500 ms slices, stopping on cancel or completion. For 1200 ms the slices start near
			// 0, 500 and 1000 ms, so the last may end near 1500.
			if (millisecondsTimeout <= 500)
			{
				this.WaitDoneInternal(millisecondsTimeout);
				return;
			}
			int startTime = Environment.TickCount;
			while (!this.IsCancelled && !this.IsCompleted)
			{
				// The int subtraction still gives the elapsed time when TickCount wraps past its
				// maximum.
				if (Environment.TickCount - startTime >= millisecondsTimeout)
				{
					break;
				}
				this.WaitDoneInternal(500);
			}
		}

		public bool WaitDone() 
		{
			return WaitDone(-1);
		}

		public virtual bool WaitDone(int millisecondsTimeout)
		{
			// Waiting handlers run first, even when the task is already done.
			this.OnWaiting(EventArgs.Empty);
			return this.WaitDoneInternal(millisecondsTimeout);
		}

		public object WaitResult(int millisecondsTimeout)
		{
			// A timeout, failure or cancel all give null.
			if (this.WaitDone(millisecondsTimeout))
			{
				return this.Result;
			}
			return null;
		}

		private bool WaitDoneInternal(int millisecondsTimeout)
		{
			System.Threading.WaitHandle evt = null;
			lock (this.invokeSyncObject)
			{
				// A completed or cancelled task returns at once without creating an event; a
				// cancel leaves isSuccess false, so the result is false.
				if (!this.IsCompleted && !this.IsCancelled)
				{
					evt = this.AsyncWaitHandle;
				}
			}
			if (evt != null)
			{
				bool finished = evt.WaitOne(millisecondsTimeout, false);
			}
			// The outcome comes from the flags; the wait's own return value is not used.
			return this.IsSuccessCompleted;
		}
		#endregion

		protected virtual void OnCanceling(EventArgs e)
		{
			EventHandler handler = Canceling;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#region progress changed
		public void ReportProgress(System.ComponentModel.ProgressChangedEventArgs e)
		{
			this.OnProgress(e);
		}
		public void OnProgress(int percent)
		{
			OnProgress(percent, this.userState);
		}

		public void OnProgress(int percent, object userState)
		{
			CancelableProgressChangedEventArgs e = new CancelableProgressChangedEventArgs(percent, userState);
			OnProgress(e);
			// The cancel request is read after every progress handler has seen the args.
			if (e.Cancel)
			{
				this.Cancel();
			}
		}

		protected virtual void OnProgress(System.ComponentModel.ProgressChangedEventArgs e)
		{
			// Stored before handlers run, so handlers and later completion args see the new
			// percent.
			this.lastPercent = e.ProgressPercentage;
			if (this.ProgressChanged != null)
			{
				this.ProgressChanged(this, e);
			}
		}
		#endregion

		#region completed
		protected virtual void OnCompleted(SyncCompletedEventArgs e)
		{
			if (this.completed != null)
			{
				// The constructor's handler runs before callbacks added through AddCompleteEvent.
				this.completed(this, e);
			}
			this.FireCompletedCallbacks();
		}
		#endregion

		protected virtual void OnWaiting(EventArgs e)
		{
			EventHandler handler = Waiting;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		#region Reset
		protected void Reset()
		{
			// Only the state and completed flag are cleared; success, cancel, errors, progress and
			// an already-set wait handle stay as they were.
			this.taskState = AsyncTaskState.None;
			this.isCompleted = false;
		}
		#endregion

		#region FireCompleted
		/// <summary>
		/// Completes the task with the result it holds (cancelled, succeeded or failed).
		/// </summary>
		public void FireCompleted()
		{
			// Completes with whatever outcome the flags hold now.
			this.Complete();
		}

		public void FireCompleted(Boolean isSuccess)
		{
			this.DoComplete(isSuccess);
		}

		public void FireCompleted(Exception exception)
		{
			this.DoComplete(false, exception);
		}
        public void FireCompleted(SyncCompletedEventArgs e)
        {
            // Only the first completion counts; the SyncResult setter turns Cancelled into both
            // flags.
            if (!isCompleted)
            {
                SyncResult = e.Result;
                error = e.Error;
                errorCode = e.ErrorCode;
                errorText = e.ErrorText;

                Complete();
            }
        }
		protected void DoComplete(Boolean isSucceed)
		{
			// A second call leaves the first outcome in place.
			if (!this.isCompleted)
			{
				this.isSuccess = isSucceed;
				this.Complete();
			}
		}

		protected void DoComplete(Boolean isSucceed, Exception exception)
		{
			if (this.isCompleted)
			{
				return;
			}
			this.isSuccess = isSucceed;
			// The text changes only when there is an exception, but the stored error is always
			// replaced, null included.
			if (exception != null)
			{
				this.ErrorText = exception.Message;
			}
			this.error = exception;
			this.Complete();
		}

		protected void Complete(SyncCompletedEventArgs e)
		{
			Boolean wasCompleted;
			// Only the caller that finds the flag false runs the handlers, even when several
			// threads complete at once.
			lock (this.invokeSyncObject)
			{
				wasCompleted = this.IsCompleted;
				this.isCompleted = true;
			}
			if (!wasCompleted)
				this.OnCompleted(e);
			// The handle is set on every call, after the handlers; when none exists yet,
			// AsyncWaitHandle later makes it already signalled.
			lock (this.invokeSyncObject)
			{
				if (this.resetEvent != null)
					this.resetEvent.Set();
			}
		}

		protected void Complete()
		{
			Complete(GetCompltedEventArgs(this.isSuccess));
		}
		#endregion

		#region GetCompltedEventArgs
		public SyncCompletedEventArgs GetCompletedEventArgs(Boolean isSucceed)
		{
			return GetCompltedEventArgs(isSucceed);
		}

		public SyncCompletedEventArgs GetCompltedEventArgs()
		{
			return GetCompltedEventArgs(this.SyncResult);
		}
		public SyncCompletedEventArgs GetCompltedEventArgs(Boolean isSucceed)
		{
			// Cancel takes precedence: a cancelled task reports Cancelled even when isSucceed is
			// true.
			SyncResult resultCode = isCancelled ? SyncResult.Cancelled : (isSucceed ? SyncResult.Success : SyncResult.Failed);
			return GetCompltedEventArgs(resultCode);
		}

		public SyncCompletedEventArgs GetCompltedEventArgs(SyncResult syncResult)
		{
			SyncCompletedEventArgs e = new SyncCompletedEventArgs(this.userState, this.syncObject, syncResult, this.errorCode, this.errorText, this.error, this.lastPercent, this.Result);
			e.Task = this;
			return e;
		}
		#endregion

		/// <summary>
		/// Keyed by delegate, so adding the same handler twice keeps the first user state.
		/// </summary>
		private Dictionary<SyncCompletedHandler, object> completedCallbacks = new Dictionary<SyncCompletedHandler, object>();

		public void AddCompleteEvent(SyncCompletedHandler completed, object userState)
		{
			if (completed != null)
			{
				lock (this.invokeSyncObject)
				{
					if (!this.completedCallbacks.ContainsKey(completed))
					{
						this.completedCallbacks.Add(completed, userState);
					}
				}
				// A task already completed calls the handler at once with the user state given
				// here.
				if (this.isCompleted)
				{
					completed(this, new SyncCompletedEventArgs(userState, this.syncObject, this.SyncResult, this.errorCode, this.errorText, this.error, this.lastPercent, this.Result));
				}
			}
		}

		public void RemoveCompleteEvent(SyncCompletedHandler completed)
		{
			if (completed != null)
			{
				lock (this.invokeSyncObject)
				{
					this.completedCallbacks.Remove(completed);
				}
			}
		}

		public void FireCompletedCallbacks()
		{
			Dictionary<SyncCompletedHandler, object> completedCallbacksSnapshot;
			lock (this.invokeSyncObject)
			{
				// Handlers run on a copy made under the lock, so they may add or remove callbacks
				// during the loop.
				completedCallbacksSnapshot = new Dictionary<SyncCompletedHandler, object>(this.completedCallbacks);
			}
			foreach (KeyValuePair<SyncCompletedHandler, object> kv in completedCallbacksSnapshot)
			{
				if (kv.Key != null)
				{
					// Progress is passed as 100 here, not the last reported percent.
					kv.Key(this, new SyncCompletedEventArgs(kv.Value, this.syncObject, this.SyncResult, this.errorCode, this.errorText, this.error, 100, this.Result));
				}
			}
		}

		bool A.IDeviceTask.RB { get { return this.IsCancelled; } }

		void A.IDeviceTask.AB() { this.Cancel(); }

		bool A.IDeviceTask.BE() { return this.WaitDone(); }

		bool A.IDeviceTask.BE(int millisecondsTimeout) { return this.WaitDone(millisecondsTimeout); }
	}
}
