namespace ZALRELIN.Device {
	/// <summary>
	/// Extension methods that forward each restore call to the object's RestoreManager, so that
	/// property must be non-null.
	/// </summary>
	public static class IMobileRestoreModeHelper {
		public static IAsyncTask GetRestoreTask(this IMobileRestoreMode This, bool commit, SyncCompletedHandler completed, object userState) {
			return This.RestoreManager.GetRestoreTask(commit, completed, userState);
		}
		public static bool EnterRestoreMode(this IMobileRestoreMode This) {
			return This.RestoreManager.EnterRestoreMode();
		}
		/// <summary>
		/// Callers that omit waitdone block until the restore finishes.
		/// </summary>
		public static bool LeaveRestoreMode(this IMobileRestoreMode This, bool waitdone = true) {
			return This.RestoreManager.LeaveRestoreMode(waitdone);
		}
	}
}
