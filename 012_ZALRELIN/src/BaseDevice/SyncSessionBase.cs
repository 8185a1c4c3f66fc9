/*
 * Reference-counts a sync session. Open increments openCount, and on the first open it prepares
 * and raises Opened; Close decrements the count and, when it reaches zero, commits or completes at
 * once and then raises Closed. A close that leaves the session still open gets a deferred task
 * chained through pendingTask, and those tasks run once the final commit completes, through
 * OnCommitCompleted.
 */
using System;
using Device = ZALRELIN.Device;
namespace BaseDevice
{
	public abstract class SyncSessionBase : ISyncSession
	{
		protected int openCount;

		private SyncTask pendingTask;

		protected readonly object syncRoot = new object();

		protected abstract ScheduledSyncTask Commit(Device.SyncCompletedHandler handler, object obj);

		public SyncSessionBase()
		{
		}

		public event EventHandler Opened;

		public event EventHandler Closed;

		public void Reload()
		{
			this.Prepare();
		}

		public void Prepare()
		{
		}

		public void Acquire()
		{
			this.Open();
		}

		public void Release()
		{
			this.Close(false);
		}

		public bool IsOpen
		{
			get
			{
				return this.openCount > 0;
			}
		}

		public bool Open()
		{
			int previous;
			lock (this.syncRoot)
			{
				// The post-increment returns the old count, so only the caller that moves it from
				// 0 to 1 prepares the session and raises Opened, and the event fires outside the
				// lock.
				previous = this.openCount++;
			}
			if (previous == 0)
			{
				this.Prepare();
				this.OnOpened(EventArgs.Empty);
			}
			return true;
		}

		public bool Close(bool wait)
		{
			bool result = false;
			// Always requests a commit. With wait it blocks on the task; otherwise it performs the
			// task directly when it is a PerformableSyncTask, and any other kind of task gives
			// false.
			ScheduledSyncTask task = this.Close(true, null, null);
			if (task != null)
			{
				if (wait)
				{
					result = task.Wait();
				}
				else
				{
					PerformableSyncTask performable = task as PerformableSyncTask;
					if (performable != null)
					{
						result = performable.Perform();
					}
				}
			}
			return result;
		}

		public ScheduledSyncTask Close(bool commit, Device.SyncCompletedHandler handler, object obj)
		{
			int remaining;
			lock (this.syncRoot)
			{
				remaining = --this.openCount;
			}
			ScheduledSyncTask task;
			if (remaining == 0)
			{
				// OnCommitCompleted is combined ahead of the caller's handler, so the deferred
				// closers' tasks run before that handler.
				Device.SyncCompletedHandler completed = new Device.SyncCompletedHandler(this.OnCommitCompleted) + handler;
				if (commit)
				{
					task = this.Commit(completed, obj);
				}
				else
				{
					task = new CompletedSyncTask(true, completed, obj);
				}
				this.OnClosed(EventArgs.Empty);
			}
			else
			{
				// Each inner closer gets a pending task, with its own handler and state, that does
				// not start on its own; the final commit performs the newest, which performs the
				// one before it, and so on.
				lock (this.syncRoot)
				{
					if (this.pendingTask == null)
					{
						this.pendingTask = new SyncTask(handler, obj);
						this.pendingTask.AutoStart = false;
					}
					else
					{
						SyncTask previous = this.pendingTask;
						this.pendingTask = new SyncTask(new Device.SyncCompletedHandler(delegate { previous.Perform(true); }) + handler, obj);
						this.pendingTask.AutoStart = false;
					}
					task = this.pendingTask;
				}
			}
			return task;
		}

		private void OnCommitCompleted(object sender, Device.SyncCompletedEventArgs e)
		{
			SyncTask task = this.pendingTask;
			if (task != null)
			{
				task.Perform(true);
			}
		}

		protected void OnOpened(EventArgs e)
		{
			EventHandler handler = this.Opened;
			if (handler != null)
			{
				handler(this, e);
			}
		}

		protected void OnClosed(EventArgs e)
		{
			EventHandler handler = this.Closed;
			if (handler != null)
			{
				handler(this, e);
			}
		}
	}
}
