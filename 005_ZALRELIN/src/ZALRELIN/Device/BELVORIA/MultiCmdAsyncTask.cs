/*
 * Starts all child tasks in list order and reports them as a single task. That task completes once
 * every child has signalled Complete. Each child's Complete event increments a counter and copies
 * that child's error text and result, so the values left at the end come from whichever child
 * finished last. Progress is the average of the children's percentages, pushed to listeners
 * whenever any child reports progress. An exception while starting marks the task Failed and fires
 * completion at once.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace ZALRELIN.Device.BELVORIA
{
	internal class MultiCmdAsyncTask : BaseAsyncTask, ICmdAsyncTask
	{
		private List<ICmdAsyncTask> tasks;
		private SyncCompletedHandler completed2;
		/// <summary>
		/// Reset to 0 at the start of each OnExecute and compared for equality with the child
		/// count.
		/// </summary>
		private int completedCounter;

		public MultiCmdAsyncTask(SyncCompletedHandler completed, object userState)
			: this(completed, null, userState)
		{
		}

		public MultiCmdAsyncTask(SyncCompletedHandler completed, SyncCompletedHandler completed2, object userState)
			: base(completed, userState)
		{
			this.completed2 = completed2;
			tasks = new List<ICmdAsyncTask>();
		}

		public void Add(ICmdAsyncTask task)
		{
			if (task != null)
				tasks.Add(task);
		}

		public void Execute()
		{
			try
			{
				OnExecuting(EventArgs.Empty);
				OnExecute();
				OnExecuted(EventArgs.Empty);
			}
			catch (Exception ex)
			{
				System.Diagnostics.Trace.WriteLine("MultiCmdAsyncTask Execute Exception: " + ex.Message);
				System.Diagnostics.Trace.WriteLine(ex.StackTrace);
				ErrorText = ex.Message;
				SyncResult = SyncResult.Failed;
				FireComplete();
			}
		}

		private void task_Complete(object sender, EventArgs e)
		{
			ICmdAsyncTask task = (ICmdAsyncTask)sender;
			ErrorText = task.ErrorText;
			SyncResult = task.SyncResult;
			completedCounter++;
			if (completedCounter == tasks.Count)
				FireComplete();
		}

		protected virtual void OnExecute()
		{
			completedCounter = 0;
			// With no children there is no Complete event to wait for, so completion fires
			// immediately.
			if (tasks.Count > 0)
			{
				foreach (ICmdAsyncTask t in tasks)
				{
					t.Complete += new EventHandler(this.task_Complete);
					t.ProgressChanged += new ProgressChangedEventHandler(currentTaskProgressChanged);
					// A child that completes inside its own Execute is counted before the next
					// child is started.
					t.Execute();
				}
			}
			else
				FireComplete();
		}

		public void FireComplete()
		{
			FireCompleted();
		}

		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			// Base completion runs first, then the second handler, then the Complete event.
			base.OnCompleted(e);
			SyncCompletedHandler h = completed2;
			if (h != null)
				h(this, e);
			OnComplete(EventArgs.Empty);
		}

		private void currentTaskProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			// Ignores the event's own value and recomputes the average over all children.
			base.OnProgress(this.ProgressPercentage);
		}

		protected virtual void OnExecuting(EventArgs e)
		{
			EventHandler handler = Executing;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnExecuted(EventArgs e)
		{
			EventHandler handler = Executed;
			if (handler != null)
				handler(this, e);
		}

		protected virtual void OnComplete(EventArgs e)
		{
			EventHandler handler = Complete;
			if (handler != null)
				handler(this, e);
		}

		public bool UserAbort
		{
			get { return base.IsCancelled; }
		}

		public int ProgressPercentage
		{
			get 
			{
				if (IsCompleted)
					return 100;
				int sum = 0;
				// Example: children at 100, 50 and 0 give 150 / 3 = 50.
				foreach (ICmdAsyncTask task in tasks)
					sum += task.ProgressPercentage;
				if (tasks.Count > 0)
					return sum / tasks.Count;
				return 0;
			}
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

		void ITaskProgresser.OnProgress(int percent)
		{
			base.OnProgress(percent);
		}
	}
}
