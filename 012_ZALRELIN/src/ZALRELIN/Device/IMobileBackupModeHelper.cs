namespace ZALRELIN.Device {
	/// <summary>
	/// Extension methods that forward each call to BackupManager; LeaveBackupMode here has no
	/// default for waitdone.
	/// </summary>
	public static class IMobileBackupModeHelper {
		public static IAsyncTask GetBackupTask(this IMobileBackupMode This, bool commit, SyncCompletedHandler completed, object userState) {
			return This.BackupManager.GetBackupTask(commit, completed, userState);
		}
		public static bool EnterBackupMode(this IMobileBackupMode This) {
			return This.BackupManager.EnterBackupMode();
		}
		public static bool LeaveBackupMode(this IMobileBackupMode This, bool waitdone) {
			return This.BackupManager.LeaveBackupMode(waitdone);
		}
	}
}
