using System;
using System.Diagnostics;
using System.Threading;
using System.ComponentModel;

namespace ZALRELIN.Device
{
	public class AsyncTask : BaseAsyncTask, IAsyncTaskExecution, IAsyncTaskControl
	{
		#region fields

		private AsyncCallback asyncCompleted = null;
		private AsyncTaskWorkCallback workCallback = null;
		private object workUserState = null;

		//进度处理计数
		private int stepCount = 0;
		private int stepIndex = 0;
		private bool isSubTask = false;

		/// <summary>
		/// Tasks currently waited on, cancelled together with this task; cleared once the wait
		/// ends.
		/// </summary>
		private IAsyncTask[] childTasks = null;

		private string caption = string.Empty;

		/// <summary>
		/// Share of the work (0 to 1) that the finished weighted steps make up, and the share given
		/// to the weighted step now running (0 when none runs).
		/// </summary>
		private double stepBase = 0;
		private double stepWeight = 0;

		/// <summary>
		/// Set when a SingleAsyncTaskScheduler holds the task: the scheduler starts it in its turn.
		/// </summary>
		internal bool queued = false;

		private bool autoStart = true;
		#endregion

		#region init
		public AsyncTask()
		{
		}
		public AsyncTask(Object userState)
		{
			this.userState = userState;
		}
		public AsyncTask(AsyncCallback callback, object userState)
		{
			this.userState = userState;
			this.asyncCompleted = callback;
		}
		public AsyncTask(SyncCompletedHandler complete, object userState)
			: base(complete, userState)
		{		
		}
		public AsyncTask(AsyncTaskWorkCallback workCallback, object workUserState)
			: this(workCallback, workUserState, (SyncCompletedHandler)null, null)
		{
		}
		public AsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, SyncCompletedHandler complete, object completeUserState)
			: base(complete, completeUserState)
		{
			this.workCallback = workCallback;
			this.workUserState = workUserState;
		}
		public AsyncTask(AsyncTaskWorkCallback workCallback, object workUserState, AsyncCallback complete, object completeUserState)
		{
			this.workCallback = workCallback;
			this.workUserState = workUserState;
			this.asyncCompleted = complete;
			this.userState = completeUserState;
		}
		#endregion

		#region properties
		public int StepCount { get { return this.stepCount; } set { this.stepCount = value; } }
		public int StepIndex { get { return this.stepIndex; } }
		public Object WorkUserState { get { return workUserState; } }

		public Boolean IsStarted { get { return this.taskState != AsyncTaskState.None; } }

		/// <summary>True while no cancel was requested, so the work may go on.</summary>
		public Boolean CanContinue { get { return !this.IsCancelled; } }

		/// <summary>
		/// Whether a Start() from whoever gets the task runs it (the default); a task made with
		/// false waits for its owner to start it with Start(synchronous).
		/// </summary>
		public Boolean AutoStart { get { return this.autoStart; } set { this.autoStart = value; } }
		#endregion

		#region Cancel
		public override void Cancel()
		{
			IAsyncTask[] childTasksSnapshot = this.childTasks;
			if(childTasksSnapshot != null)
			{
				foreach(IAsyncTask childTask in childTasksSnapshot)
				{
					childTask.Cancel();
				}
				this.childTasks = null;
			}
			base.Cancel();
		}
		#endregion

		#region WaitTaskDone, WaitAll, WaitAny

		/// <summary>
		/// A never-started asynchronous task has no worker to complete it, so completion is pushed
		/// to another thread to release waiters without blocking the canceller.
		/// </summary>
		protected override void OnCanceling(EventArgs e)
		{
			base.OnCanceling(e);
			if ((this.taskState == AsyncTaskState.None) && !synchronous)
			{
				WaitCallback complete = new WaitCallback(Complete);
				complete.BeginInvoke(null, null, null);
			}
		}

		private void Complete(object state)
		{
			this.Complete();
		}

		public Boolean WaitTaskDone(IAsyncTask task, int millisecondsTimeout)
		{
			return this.WaitTaskDone(task, new IAsyncTask[] { task }, millisecondsTimeout);
		}

		public Boolean WaitTaskDone(IAsyncTask task, IAsyncTask[] childrens)
		{
			return this.WaitTaskDone(task, childrens, -1);
		}

		/// <param name="childrens">需要被取消的子操作线程，如果传空，则弃取task为取消任务</param>
		public Boolean WaitTaskDone(IAsyncTask task, IAsyncTask[] childrens, int millisecondsTimeout)
		{
			// Only the children array given here, or task alone when null, is cancelled if this
			// task is cancelled during the wait.
			if (this.IsCancelled)
				return false;
			if (task != null)
			{
				if (this.stepCount > 0 || this.stepWeight > 0)
				{
					task.ProgressChanged -= this.OnStepProgressChanged;
					task.ProgressChanged += this.OnStepProgressChanged;
				}

				if (childrens != null)
				{
					this.childTasks = childrens;
				}
				else
				{
					this.childTasks = new IAsyncTask[] { task };
				}
				try
				{
					return task.WaitDone(millisecondsTimeout);
				}
				finally
				{
					task.ProgressChanged -= this.OnStepProgressChanged;

					// The child's error details are copied back only if it actually finished, so a
					// timeout keeps this task's own error.
					if (task.IsCompleted)
					{
						IAsyncTask2 childasyncTask = task as IAsyncTask2;
						if (childasyncTask != null)
						{
							this.errorCode = childasyncTask.ErrorCode;
							this.errorText = childasyncTask.ErrorText;
							this.error = childasyncTask.Error;
						}
					}

					this.childTasks = null;
				}
			}
			return false;
		}

		public Boolean WaitTaskDone(IAsyncTask task)
		{
			return this.WaitTaskDone(task, -1);
		}

		public Boolean WaitAll(params IAsyncTask[] tasks)
		{
			return WaitAll(tasks, -1);
		}
		#endregion WaitTaskDone, WaitAll, WaitAny

		public Boolean WaitAll(IAsyncTask[] tasks, int millisecondsTimeout)
		{
			if (this.IsCancelled)
				return false;
			this.childTasks = tasks;
			try
			{
				WaitHandle[] waitHandles = new WaitHandle[tasks.Length];
				int i = 0;
				foreach (IAsyncTask t in tasks)
				{
					waitHandles[i] = t.AsyncWaitHandle;
					i++;
				}
				// Throws if tasks is empty; WaitAll also rejects more than 64 handles.
				return WaitHandle.WaitAll(waitHandles, millisecondsTimeout, true);
			}
			finally
			{
				this.childTasks = null;
			}
		}

		public IAsyncTask WaitAny(params IAsyncTask[] tasks)
		{
			return this.WaitAny(tasks, -1);
		}

		public IAsyncTask WaitAny(IAsyncTask[] tasks, int millisecondsTimeout)
		{
			if (this.IsCancelled)
				return null;
			this.childTasks = tasks;
			try
			{
				WaitHandle[] waitHandles = new WaitHandle[tasks.Length];
				int i = 0;
				foreach (IAsyncTask t in tasks)
				{
					waitHandles[i] = t.AsyncWaitHandle;
					i++;
				}
				int n = WaitHandle.WaitAny(waitHandles, millisecondsTimeout, true);
				// WaitTimeout is 258, so the bounds check plus that comparison rule out both
				// timeout and abandoned-mutex codes.
				if(n>=0 && n < tasks.Length && n!=WaitHandle.WaitTimeout)
				{
					return tasks[n];
				}
				return null;
			}
			finally
			{
				this.childTasks = null;
			}
		}

		#region NewTask
		/// <summary>
		/// Makes a task, not yet started, that runs the work with the given arguments; the
		/// caption names the task.
		/// </summary>
		public static AsyncTask NewTask(string caption, AsyncTaskWorkCallback work, object workUserState, SyncCompletedHandler completed, object userState)
		{
			AsyncTask task = new AsyncTask(work, workUserState, completed, userState);
			task.caption = caption;
			return task;
		}

		public static AsyncTask NewTask(string caption, AsyncTaskFunction work, SyncCompletedHandler completed, object userState)
		{
			return NewTask(caption, (task, state) => work(task), null, completed, userState);
		}

		public static AsyncTask NewTask<T1>(string caption, AsyncTaskFunction<T1> work, T1 arg1, SyncCompletedHandler completed, object userState)
		{
			return NewTask(caption, (task, state) => work(task, arg1), null, completed, userState);
		}

		public static AsyncTask NewTask<T1, T2>(string caption, AsyncTaskFunction<T1, T2> work, T1 arg1, T2 arg2, SyncCompletedHandler completed, object userState)
		{
			return NewTask(caption, (task, state) => work(task, arg1, arg2), null, completed, userState);
		}

		public static AsyncTask NewTask<T1, T2, T3>(string caption, AsyncTaskFunction<T1, T2, T3> work, T1 arg1, T2 arg2, T3 arg3, SyncCompletedHandler completed, object userState)
		{
			return NewTask(caption, (task, state) => work(task, arg1, arg2, arg3), null, completed, userState);
		}

		public string Caption { get { return this.caption; } }
		#endregion

		#region Steps
		/// <summary>
		/// Raised when the work reaches a named step; a handler that sets Cancel cancels the task.
		/// </summary>
		public event AsyncTaskStepEventHandler StepChanged;

		/// <summary>
		/// Tells the StepChanged handlers that the work reached the step; false when a handler
		/// cancelled the task.
		/// </summary>
		public bool OnStepChanging(string name, object value)
		{
			return this.OnStepChanging(name, value, string.Empty);
		}

		public bool OnStepChanging(string name, object value, string valueName)
		{
			AsyncTaskStepEventArgs e = new AsyncTaskStepEventArgs(this, name, value, valueName, TaskCompletedStatus.Success);
			AsyncTaskStepEventHandler handler = this.StepChanged;
			if (handler != null)
			{
				handler(this, e);
			}
			if (e.Cancel)
			{
				this.Cancel();
				return false;
			}
			return true;
		}

		/// <summary>
		/// Counts a share (0 to 1) of the work as done and reports the progress reached.
		/// </summary>
		public void OnStepChanged(double weight)
		{
			this.stepBase = Math.Min(1.0, this.stepBase + weight);
			int percent = (int)(this.stepBase * 100);
			if (percent > this.LastPercent)
			{
				OnProgress(percent);
			}
		}

		public bool ExecuteTask(IAsyncTask task, double weight)
		{
			return this.ExecuteTask(task, null, null, string.Empty, weight);
		}

		public bool ExecuteTask(AsyncTask task, double weight)
		{
			return this.ExecuteTask((IAsyncTask)task, weight);
		}

		public bool ExecuteTask(IAsyncTask task, string name, object value, double weight)
		{
			return this.ExecuteTask(task, name, value, string.Empty, weight);
		}

		/// <summary>
		/// Runs the task as a step that makes up the given share of this task's work: the step is
		/// announced first (when it has a name or value), the task's progress fills the share, and
		/// the share counts as done when it ends.
		/// </summary>
		public bool ExecuteTask(IAsyncTask task, string name, object value, string valueName, double weight)
		{
			if ((!string.IsNullOrEmpty(name) || value != null) && !this.OnStepChanging(name, value, valueName))
			{
				return false;
			}
			bool result;
			this.stepWeight = weight;
			try
			{
				result = this.ExecuteTask(task);
			}
			finally
			{
				this.stepWeight = 0;
			}
			this.OnStepChanged(weight);
			return result;
		}

		/// <summary>
		/// Waits for the task as a step that makes up the given share of this task's work.
		/// </summary>
		public bool WaitTaskDone(IAsyncTask task, int millisecondsTimeout, double weight)
		{
			bool result;
			this.stepWeight = weight;
			try
			{
				result = this.WaitTaskDone(task, millisecondsTimeout);
			}
			finally
			{
				this.stepWeight = 0;
			}
			this.OnStepChanged(weight);
			return result;
		}
		#endregion

		#region Start
        /// <summary>
        /// Only the first call starts work; later calls just block until the task is done and
        /// return its success.
        /// </summary>
        public Boolean Start(Boolean synchronous, object workUserState)
		{
			// A task its scheduler holds is started by the scheduler in its turn: starting it
			// here neither runs it a second time nor waits for it.
			if (this.queued && !synchronous)
			{
				return true;
			}
			return this.StartWork(synchronous, workUserState);
		}

		/// <summary>
		/// The scheduler's turn for the task: it runs as an asynchronous task, and the scheduler
		/// waits for it before the next one.
		/// </summary>
		internal void RunQueued()
		{
			this.StartWork(false, this.workUserState);
			this.WaitDone();
		}

		private Boolean StartWork(Boolean synchronous, object workUserState, bool ownThread = false)
		{		
            if (this.taskState == AsyncTaskState.None)
			{
				// Step counters reset on every start, so StepCount must be set from inside the
				// work, not before Start.
				this.stepCount = 0;
                this.stepIndex = 0;
                this.taskState = AsyncTaskState.Waiting;
				this.synchronous = synchronous;
                this.workUserState = workUserState;

                if (synchronous)
                {
                    DoWork(workUserState);
                    return IsSuccessCompleted;
                }
                else if (ownThread)
                {
                    Thread thread = new Thread(DoWork);
                    thread.IsBackground = true;
                    thread.Start(workUserState);
                    return true;
                }
                else 
                {
                    // Returns true even if queuing fails, meaning "started", not "succeeded".
                    bool re = ThreadPool.QueueUserWorkItem(DoWork, workUserState);
                    return true;
                }
			}
            return WaitDone();
		}

        public Boolean Start(Boolean synchronous) 
        {
            return Start(synchronous, workUserState);
        }

		public Boolean StartWithStatus(Boolean synchronous, bool isSuccess, bool isCancelled, int errorCode, string errorText, System.Exception error)
		{
			if (this.taskState == AsyncTaskState.None)
			{
				// AND keeps any failure already recorded on this task; error details are copied
				// only when the incoming status is a failure.
				this.isSuccess &= isSuccess;
				this.isCancelled = isCancelled;
				if (!isSuccess)
				{
					this.errorCode = errorCode;
					this.errorText = errorText;
					this.error = error;
				}
				return this.Start(synchronous);
			}
			return false;
		}

		/// <summary>
		/// Runs the work on the calling thread and tells whether it succeeded.
		/// </summary>
		public Boolean Run()
		{
			return Start(true);
		}

		public Boolean Start()
		{
			if (!this.autoStart)
			{
				return true;
			}
            return Start(false);
		}

		/// <summary>
		/// Starts the work on a thread of its own rather than a pool thread, for work that runs
		/// as long as the program does (a listener's loop).
		/// </summary>
		public Boolean StartInThread()
		{
			return this.StartWork(false, this.workUserState, true);
		}

		public object WaitResultValue()
		{
			return this.WaitResult(-1);
		}

		#endregion

		#region Work
		public bool ExecuteTask(IAsyncTask task, object workUserState)
		{
			AsyncTask subTask = task as AsyncTask;
			if (subTask != null && !subTask.IsStarted)
			{
                return ExecuteTask(subTask, workUserState);
			}
			return WaitTaskDone(task);
		}
        public bool ExecuteTask(IAsyncTask task) 
        {
            return ExecuteTask(task, null);
        }

		public bool ExecuteTask(AsyncTask task)
		{
			if (task != null)
			{
				return ExecuteTask(task, task.WorkUserState);
			}
			return false;
		}
		public bool ExecuteTask(AsyncTask task, Object workUserState)
		{
			if (task != null)
			{
				if (task.queued)
				{
					// Its scheduler runs it in its turn; this task waits for it as its step.
					return this.WaitTaskDone(task);
				}
				if (!this.IsCancelled)
				{
					// Marks the child so it does not raise its own 0 and 100 progress, which would
					// overwrite the parent's step progress.
					task.isSubTask = true;

					task.ProgressChanged -= this.OnStepProgressChanged;
					task.ProgressChanged += this.OnStepProgressChanged;
					try
					{
						this.childTasks = new IAsyncTask[] { task };
						if (workUserState != null)
						{
							// Sub-tasks always run inline on the caller's thread.
							return task.Start(true, workUserState);
						}
						else
						{
							return task.Start(true);
						}
					}
					finally
					{
						task.ProgressChanged -= this.OnStepProgressChanged;
						this.childTasks = null;
						this.errorCode = task.ErrorCode;
						this.errorText = task.ErrorText;
						this.error = task.Error;
					}
				}
			}
			return false;
		}

		private void DoWork(object workUserState)
		{
			this.taskState = AsyncTaskState.Working;
			if (!this.IsCancelled)
			{
				if (this.LastPercent == 0 && !this.isSubTask)
				{
					this.OnProgress(0);
				}
			}
			// Starts from the current success flag so a failure set before start survives even if
			// the work returns true.
			Boolean isSucceed = this.isSuccess;
			try
			{
				if (this.IsCancelled)
				{
					isSucceed = false;
				}
				else
				{
					isSucceed &= this.OnWork(workUserState);
				}
			}
			catch (Exception exception)
			{
				this.error = exception;
				this.errorText = exception.Message;
				Trace.WriteLine(exception.Message);
				Trace.Write(exception.StackTrace);
				isSucceed = false;
			}
			finally
			{
				if (isSucceed)
				{
					if (this.LastPercent < 100)
					{
						if (!this.IsCancelled && !this.isSubTask)
						{
							this.OnProgress(100);
						}
					}
				}
				// Completed during callbacks, End after, so a Cancel issued from a completion
				// handler does not try to complete again.
				this.taskState = AsyncTaskState.Completed;
				this.DoComplete(isSucceed);
				this.taskState = AsyncTaskState.End;
			}
		}

		protected virtual Boolean OnWork(Object workUserState)
		{
			this.taskState = AsyncTaskState.Working;
			if (this.workCallback != null)
			{
				return this.workCallback(this, workUserState);
			}
			return this.isSuccess;
		}
		#endregion

		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			this.taskState = AsyncTaskState.Completed;
			if (this.asyncCompleted != null)
			{
				asyncCompleted(this);
			}
			base.OnCompleted(e);
		}

		public void OnStepProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
		{
			ReportStepProgress(e.ProgressPercentage);
		}

		public void ReportStepProgress(int percent)
		{
			int curStepProgress = Math.Min(100, percent);
			int totalStepPercent;
			if (this.stepWeight > 0)
			{
				// A weighted step fills its share: base 0.1, weight 0.8, child at 50% gives 50%.
				totalStepPercent = Math.Min(100, (int)((this.stepBase + this.stepWeight * curStepProgress / 100.0) * 100));
			}
			else if (this.stepCount > 0)
			{
				// Example: stepCount 4, stepIndex 1, current step at 50% gives (100 + 50) / 4 =
				// 37%.
				totalStepPercent = Math.Min(100, (this.stepIndex * 100 + curStepProgress) / this.stepCount);
			}
			else
			{
				totalStepPercent = curStepProgress;
			}
			OnProgress(totalStepPercent);
		}

		public void IncStep()
		{
			if (this.stepIndex < this.stepCount)
			{
				this.stepIndex++;
				int percent = Math.Min(100, this.stepIndex * 100 / this.stepCount);
				// Progress never moves backwards; with 3 steps IncStep reports 33, 66, then 100.
				if (percent > this.LastPercent)
				{
					OnProgress(percent);
				}
			}
		}

		public void IncStepCount(int inc)
		{
			this.stepCount += inc;
		}
		public void IncStepCount()
		{
			this.stepCount++;
		}
	}
}
