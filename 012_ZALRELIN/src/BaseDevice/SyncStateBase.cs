/*
 * Records the outcome of sync runs: RunSync wraps the subclass's PerformSync, sets state to
 * Succeeded or Failed, and increments version after every run whatever the result. The short
 * Synchronize marks the state Syncing and runs at once; the longer overload performs the task only
 * for Immediate execution.
 */
using Device = ZALRELIN.Device;
namespace BaseDevice
{
	public abstract class SyncStateBase : ISyncStateProvider, ISyncVersioned
	{
		protected SyncState state;

		protected int version;

		protected abstract bool PerformSync(SyncTask task, object obj);

		protected SyncStateBase()
		{
		}

		private bool RunSync(SyncTask task, object obj)
		{
			bool result = this.PerformSync(task, obj);
			if (result)
			{
				this.state = SyncState.Succeeded;
			}
			else
			{
				this.state = SyncState.Failed;
			}
			this.version++;
			return result;
		}

		public ScheduledSyncTask Synchronize(Device.SyncCompletedHandler handler, object obj)
		{
			this.state = SyncState.Syncing;
			return this.Synchronize(SyncExecution.Immediate, SyncScope.Full, this.version, handler, obj);
		}

		public ScheduledSyncTask Synchronize(SyncExecution execution, SyncScope scope, int syncVersion, Device.SyncCompletedHandler handler, object obj)
		{
			// For any other execution value, the task is returned without being performed, and
			// starting it is left to the caller.
			SyncTask task = new SyncTask(new SyncTaskHandler(this.RunSync), null, handler, obj);
			if (execution == SyncExecution.Immediate)
			{
				task.Perform();
			}
			return task;
		}

		public SyncState SyncState
		{
			get
			{
				return this.state;
			}
		}

		public int SyncVersion
		{
			get
			{
				return this.version;
			}
		}

		public virtual SyncSupport Support
		{
			get
			{
				return SyncSupport.Supported;
			}
		}
	}
}
