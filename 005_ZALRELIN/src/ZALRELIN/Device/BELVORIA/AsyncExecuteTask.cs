/*
 * Runs one unit of work as a cancellable task built on BaseAsyncTask. Execute resets the base
 * state and does nothing more when the task is already cancelled. Otherwise it raises Executing,
 * calls the OnExecute hook that subclasses override, and raises Executed. A normal return does not
 * signal completion: a subclass or caller raises it through FireComplete. An exception instead
 * records its message, marks the result Failed and completes at once. Completion then runs through
 * OnCompleted, which notifies the Complete listeners and the SyncCompleted hook ahead of the base
 * handling.
 */
using System;
using System.Diagnostics;

namespace ZALRELIN.Device.BELVORIA
{
	public class AsyncExecuteTask : BaseAsyncTask, ICmdAsyncTask
	{
		private int totalTasks;
		/// <summary>
		/// Only stored here and kept for subclasses.
		/// </summary>
		protected object owner;

		public AsyncExecuteTask(object owner, object asyncState, SyncCompletedHandler complete)
			: base(complete, asyncState)
		{
			this.owner = owner;
		}

		public AsyncExecuteTask(object asyncState)
			: this(null, asyncState, null)
		{
		}

		public void Execute()
		{
			// Reset runs before the abort check, so a cancelled task returns with its base state
			// reset and without raising any event or completion.
			base.Reset();
			if (!UserAbort)
			{
				try
				{
					OnExecuting(EventArgs.Empty);
					OnExecute();
					OnExecuted(EventArgs.Empty);
				}
				catch (Exception ex)
				{
					// The exception text becomes ErrorText, so completion listeners can read why
					// the work failed.
					base.ErrorText = ex.Message;
					base.SyncResult = SyncResult.Failed;
					Trace.WriteLine("AsyncExecuteTask execute exception: " + ex.Message);
					Trace.Write(ex.StackTrace);
					FireComplete();
				}
			}
		}

		protected virtual void OnExecuting(EventArgs e)
		{
			EventHandler handler = Executing;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnExecuted(EventArgs e)
		{
			EventHandler handler = this.Executed;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnExecute()
		{
		}

		public void FireComplete()
		{
			FireCompleted();
		}

		protected virtual void SyncCompleted(SyncCompletedEventArgs e)
		{
		}

		/// <summary>
		/// Order matters for listeners: the Complete event and SyncCompleted hook run before
		/// BaseAsyncTask's own completion handling.
		/// </summary>
		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			OnComplete(e);
			SyncCompleted(e);
			base.OnCompleted(e);
		}

		protected virtual void OnComplete(EventArgs e)
		{
			EventHandler handler = Complete;
			if (handler != null)
				handler(this, e);
		}

		public int TotalTasks
		{
			get { return totalTasks; }
			set { totalTasks = value; }
		}

		public string errorText
		{
			get { return base.ErrorText; }
			set { base.ErrorText = value; }
		}

		public SyncResult syncResult
		{
			get { return base.SyncResult; }
			set { base.SyncResult = value; }
		}

		public bool UserAbort
		{
			get { return base.IsCancelled; }
		}

		public int ProgressPercentage
		{
			get { return base.LastPercent; }
		}

		public event EventHandler Complete;

		public event EventHandler Executing;

		public event EventHandler Executed;

		object IProgress.SyncRoot
		{
			get { return base.SyncRoot; }
		}

		int IProgress.ErrorCode
		{
			get { return base.ErrorCode; }
			set { base.ErrorCode = value; }
		}

		SyncResult IProgress.SyncResult
		{
			get { return base.SyncResult; }
			set { base.SyncResult = value; }
		}

		 /// <summary>
		 /// Explicit interface members forward straight to the BaseAsyncTask members of the same
		 /// meaning.
		 /// </summary>
		 void ITaskProgresser.OnProgress(int percent)
		{
			 base.OnProgress(percent);
		}
	}
}
