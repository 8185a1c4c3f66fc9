/*
 * Coordinates a device's single reminder list and tracks whether it is in step with the device.
 * Load runs the list's load task inside a MultiAsyncTask, and OnLoaded then sets the state to
 * Synced or Error. ClearAll empties the list in memory and marks it synced, while Save writes it
 * back. PrepareSave chooses among these by purpose. A sync reloads only when the state is not
 * already Synced, and a restore starts from an empty list. Version and statistics come straight
 * from the list.
 */
namespace ZALRELIN.Device.Backup
{
	using System;
	using Backup.Serialization;
	
	internal class ReminderManager : IReminderManager
	{
		/// <summary>
		/// Internal so that RemindersList can reach device.FileManager through its owner.
		/// </summary>
		internal BackupDevice device;
		
		private SyncState			syncState;
		private RemindersList		remindersList;
		
		public ReminderManager(BackupDevice device)
		{
			this.device = device;
			
			remindersList = new RemindersList(this);
		}
		
		#region IMobileSync
		
		public IAsyncTask Load(SyncCompletedHandler completed, object userState)
		{
			// Set before the task starts, so SyncState reports Sync until OnLoaded runs.
			syncState = SyncState.Sync;
			
			MultiAsyncTask task = new MultiAsyncTask(
			                                         new SyncCompletedHandler(OnLoaded),
			                                         completed, null, userState);
			
			// The list task gets no callbacks of its own; completion reaches OnLoaded and the
			// caller through the MultiAsyncTask.
			task.Add(remindersList.GetLoadTask(null, null));
			
			task.Start();
			
			return task;
		}
		
		/// <summary>
		/// Any result other than Succeeded leaves the manager in Error, which makes the next
		/// Sync-purpose PrepareSave call Load again.
		/// </summary>
		private void OnLoaded(object sender, SyncCompletedEventArgs e)
		{
			if (e.Result == SyncResult.Succeeded) {
				syncState = SyncState.Synced;
			} else {
				syncState = SyncState.Error;
			}
		}
		
		public SyncState SyncState {
			get { return syncState; }
		}
		
		public int SyncVersion {
			get { return remindersList.SyncVersion; }
		}
		
		public MobileSyncSupports SyncSupports {
			get { return MobileSyncSupports.Load | MobileSyncSupports.ClearAll; }
		}
		
		/// <summary>
		/// Works synchronously, with no device I/O. It clears the list, marks it synced and bumps
		/// its version so SyncVersion changes. It then returns a DummyAsyncTask built with true and
		/// the caller's callback.
		/// </summary>
		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
		{
			remindersList.ListClear();
			remindersList.SyncState = SyncState.Synced;
			remindersList.IncVersion();
			
			syncState = SyncState.Synced;
			
			return new DummyAsyncTask(true, callback, userState);
		}
		
		#endregion
		
		#region IMobilePrepareSaveSync
		
		/// <summary>
		/// Backup needs no preparation. Sync returns immediately when already Synced and otherwise
		/// reloads, so from Error or Sync it starts a Load. Restore clears everything so that
		/// restored items replace the existing ones. Any other value throws.
		/// </summary>
		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose,
		                              SyncCompletedHandler completed,
		                              object userState)
		{
			switch (purpose) {
				case PurposeOfPrepareSave.Backup:
					return new DummyAsyncTask(true, completed, userState);
					
				case PurposeOfPrepareSave.Sync:
					if (SyncState == SyncState.Synced) {
						return new DummyAsyncTask(true, completed, userState);
					}
					
					return Load(completed, userState);
					
				case PurposeOfPrepareSave.Restore:
					return ClearAll(completed, userState);
					
				default:
					throw new ArgumentOutOfRangeException("Purpose");
			}
		}
		
		/// <summary>
		/// Returns null for every purpose; no task is created and the callback is not called.
		/// </summary>
		public IAsyncTask CheckSave(PurposeOfPrepareSave purpose,
		                            SyncCompletedHandler completed,
		                            object userState)
		{
			return null;
		}
		
		#endregion
		
		#region IMobileResManager
		
		public IReminderList Reminders {
			get { return remindersList; }
		}
		
		public MobileSyncMethods SupportSyncMethods {
			get { return MobileSyncMethods.LocalMergeToPC; }
		}
		
		/// <summary>
		/// Wraps the list's save in a MultiAsyncTask so the caller's callback fires when it ends;
		/// syncState is left unchanged.
		/// </summary>
		public IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			MultiAsyncTask task = new MultiAsyncTask(completed, userState);
			
			task.Add(remindersList.Save(null, null));
			
			task.Start();
			
			return task;
		}
		
		#endregion
		
		#region IMobileStatistics
		
		public IStatItem StatItem {
			get { return remindersList.StatItem; }
		}
		
		public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState)
		{
			return remindersList.LoadStat(completed, userState);
		}
		
		#endregion
	}
}
