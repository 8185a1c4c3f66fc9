/*
 * A task whose work runs queued tasks one after another and reports them as one batch. AsyncTask
 * items run synchronously on the batch's work thread and inherit its outcome so far; other tasks
 * are waited for. A failure or exception marks the batch failed, but the remaining tasks still
 * run. Progress combines finished items with the current one, and completion calls the first batch
 * handler before the base handlers.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.ComponentModel;

namespace ZALRELIN.Device
{
	public class MultiAsyncTask : AsyncTask, IMultiAsyncTask
	{
		#region fields
		private int taskCount = 0;
		private int procCount = 0;
		/// <summary>
		/// Drained by OnWork, so tasks added while it runs are processed too.
		/// </summary>
		private Queue<IAsyncTask> tasks = null;

		private SyncCompletedHandler allComplete1;
		private SyncItemCompletedHandler itemCompleted;
		#endregion

		#region init
		public MultiAsyncTask(SyncCompletedHandler allComplete1, Object userState)
			: base(allComplete1, userState)
		{
			// Here the handler goes to the base class, leaving allComplete1 and itemCompleted
			// null.
			this.tasks = new Queue<IAsyncTask>();
		}
		
		public MultiAsyncTask(SyncCompletedHandler allComplete1, SyncCompletedHandler allComplete2, SyncItemCompletedHandler itemCompleted,  Object userState)
			: base(allComplete2, userState)
		{
			this.allComplete1 = allComplete1;
			this.itemCompleted = itemCompleted;
			this.tasks = new Queue<IAsyncTask>();         
		}
		#endregion

		#region properties
		public IAsyncTask[] Tasks { get { return tasks.ToArray(); } }
		#endregion

		public void Add(IAsyncTask task)
		{
			if (task != null)
			{
				this.tasks.Enqueue(task);
			}
		}

		#region work
		protected override Boolean OnWork(Object workUserState)
		{
			// The total is fixed at the start; tasks added later raise it as they are processed.
			this.taskCount = this.tasks.Count;
			this.procCount = 0;
			while (this.tasks.Count > 0)
			{
				try
				{
					IAsyncTask task = this.tasks.Dequeue();
					task.ProgressChanged += this.OnTaskProgressChanged;
					AsyncTask subTask = task as AsyncTask;
					if (subTask != null)
					{
						subTask.Completed += this.OnItemCompleted;
						// The batch's state passes into each item: after an earlier failure the
						// item still runs but starts with isSuccess false, so it ends Failed and
						// carries the batch's error.
						Boolean re = subTask.StartWithStatus(true, this.isSuccess, this.isCancelled, this.errorCode, this.errorText, this.error);
						if (!subTask.IsSuccess)
						{
							this.isSuccess = false;
						}
					}
					else if (!this.WaitTaskDone(task))
					{
						this.isSuccess = false;
					}
				}
				catch (Exception exception)
				{
					// An exception from one task is logged and marks the batch failed.
					Trace.WriteLine("MultiAsync Task Execute Error: " + exception.ToString());
					this.isSuccess = false;
				}
				this.procCount++;
				// With 2 tasks queued at start and one added during the run, the third finished
				// item raises procCount to 3, above 2, so the total becomes 3.
				if (this.procCount > this.taskCount)
				{
					this.taskCount = this.procCount;
				}
			}

			return this.isSuccess;
		}



		private void OnTaskProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			int itemPercent = Math.Min(100, e.ProgressPercentage);
			// With 4 tasks, one finished and the current one at 50%, the batch reports (100 + 50)
			// / 4 = 37.
			int percent = (this.procCount * 100 + itemPercent) / this.taskCount;
			OnProgress(percent);
		}
		#endregion

		protected override void OnCompleted(SyncCompletedEventArgs e)
		{
			if (this.allComplete1 != null)
			{
				this.allComplete1(this, e);
			}
			base.OnCompleted(e);
		}

		protected void OnItemCompleted(object sender, SyncCompletedEventArgs e)
		{
			if (this.itemCompleted != null)
			{
				// Item events repeat the item's outcome with action None.
				SyncItemCompletedEventArgs itemE = new SyncItemCompletedEventArgs(e.UserState, e.SyncObject, e.Result, e.ErrorCode, e.ErrorText, SyncItemAction.None);
				this.itemCompleted(sender, itemE);
			}
		}
	}
}
