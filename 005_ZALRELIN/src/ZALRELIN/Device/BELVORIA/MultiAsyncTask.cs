/*
 * Runs a list of child tasks one after another and reports them as one task. Execute starts child
 * 0. Each child's Executed event starts the next child while the result so far is OK. Each child's
 * Complete event updates overall progress, and fires this task's completion on a non-OK result, on
 * cancellation, or after the last child. Cancel reaches the running child and every child not yet
 * started. On completion, the base handler runs first, then the second completion handler, then
 * the Complete event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace ZALRELIN.Device.BELVORIA
{
	internal class MultiAsyncTask : BaseAsyncTask, ICmdAsyncTask
	{
		/// <summary>
		/// Start() hands this task to it through BeginInvoke rather than running it inline.
		/// </summary>
		private Synchronizer session;
		private List<ICmdAsyncTask> tasks;
		/// <summary>
		/// The child most recently started; Cancel uses it to stop the running work.
		/// </summary>
		private ICmdAsyncTask asyncTask;
		/// <summary>
		/// Position of the current child; CurrentTask and the progress scaling are computed from
		/// it.
		/// </summary>
		private int index;
		private SyncCompletedHandler completed2;

		public MultiAsyncTask(Synchronizer session, SyncCompletedHandler completed, object userState)
			: this(session, completed, null, userState)
		{
		}

		public MultiAsyncTask(Synchronizer session, SyncCompletedHandler completed, SyncCompletedHandler completed2, object userState)
			: base(completed, userState)
		{
			this.session = session;
			tasks = new List<ICmdAsyncTask>();
			this.completed2 = completed2;
		}

		public void Add(ICmdAsyncTask task)
		{
			if (task != null)
				tasks.Add(task);
		}

		private void task_Executed(object sender, EventArgs e)
		{
			ICmdAsyncTask task = this.CurrentTask;
			int nextIndex = index + 1;
			// Only the result is copied here; the error text is taken in task_Complete.
			SyncResult = task.SyncResult;
			if (IsCancelled)
			{
				SyncResult = SyncResult.UserCanceled;
				FireCompleted();
			}
			else if (SyncResult == SyncResult.OK && nextIndex < tasks.Count)
				Start(nextIndex);
		}

		private void task_Complete(object sender, EventArgs e)
		{
			ICmdAsyncTask task = this.CurrentTask;
			int nextIndex = index + 1;
			// Counts the finished child as done: with 3 children, the second one's completion
			// reports (2 * 100) / 3 = 66.
			OnProgress((nextIndex * 100) / tasks.Count);
			ErrorText = task.ErrorText;
			SyncResult = task.SyncResult;
			if (IsCancelled)
			{
				SyncResult = SyncResult.UserCanceled;
				FireCompleted();
			}
			else if (SyncResult != SyncResult.OK || nextIndex >= tasks.Count)
				FireCompleted();
		}

		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			base.OnCompleted(e);
			SyncCompletedHandler h = completed2;
			if (h != null)
				h(this, e);
			OnComplete(EventArgs.Empty);
		}

		public void FireComplete()
		{
			FireCompleted();
		}

		public void Start()
		{
			session.BeginInvoke(this);
		}

		private void Start(int index)
		{
			// An empty list, or an index past the end, finishes straight away at 100%.
			if (tasks.Count > index)
			{
				this.index = index;
				ICmdAsyncTask task = tasks[index];
				// Handlers are attached before Execute so that a child finishing inside Execute
				// still reaches this task.
				task.Complete += new EventHandler(this.task_Complete);
				task.Executed += new EventHandler(this.task_Executed);
				asyncTask = task;
				asyncTask.ProgressChanged += new ProgressChangedEventHandler(currentTaskProgressChanged);
				task.Execute();
				// Reports 0% only for the first child, after its Execute call has returned.
				if (index == 0)
					OnProgress(0);
			}
			else
			{
				OnProgress(100);
				FireCompleted();
			}
		}

		private void currentTaskProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Scales the child's percent into its slot: with 4 children and child 1 at 50%, (100 +
			// 50) / 4 = 37.
			OnProgress((index * 100 + e.ProgressPercentage) / tasks.Count);
		}

		public void Execute()
		{
			OnExecuting(EventArgs.Empty);
			Start(0);
			OnExecuted(EventArgs.Empty);
		}

		protected virtual void OnExecuting(EventArgs e)
		{
			EventHandler handler = Executing;
			if (handler != null) handler(this, e);
		}

		protected virtual void OnExecuted(EventArgs e)
		{
			EventHandler handler = Executed;
			if (handler != null) handler(this, e);
		}

		public override void Cancel()
		{
			if (asyncTask != null)
				asyncTask.Cancel();
			// Children before index have already run, so only the current child and the ones after
			// it are cancelled.
			for (int i = index + 1; i < tasks.Count; i++)
			{
				ICmdAsyncTask task = tasks[i];
				task.Cancel();
			}
			base.Cancel();
		}

		protected virtual void OnComplete(EventArgs e)
		{
			EventHandler handler = Complete;
			if (handler != null) handler(this, e);
		}

		private ICmdAsyncTask CurrentTask
		{
			get { return tasks[index]; }
		}

		public bool UserAbort
		{
			get { return IsCancelled || CurrentTask.UserAbort; }
		}

		public int ProgressPercentage
		{
			get 
			{
				// Reads 100 once completed, even if the last reported percent was lower.
				if (IsCompleted)
					return 100;
				return base.LastPercent;
			}
		}

		public event EventHandler Complete;

		public event EventHandler Executing;

		public event EventHandler Executed;
		
		#region IProgress 成员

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

		#endregion

		void ITaskProgresser.OnProgress(int percent)
		{
			base.OnProgress(percent);
		}
	}
}
