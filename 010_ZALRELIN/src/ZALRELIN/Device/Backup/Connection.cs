/*
 * Connects to a backup archive as if it were a device, in either backup or restore mode. The mode
 * picks the connection mode passed to the base class and decides what connecting means. Restore
 * loads the device info from the archive. Backup creates the archive's parent folder and succeeds
 * only when the archive does not exist yet. Disconnecting flushes the archive, and a path counts
 * as valid when the archive object is present and exists.
 */
namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device.Backup.Archive;
	using ZALRELIN.Device.Connection;

	internal class Connection : VirtualDeviceConnection {
		private BackupRestoreMode mode;
		private BackupDevice device;

		public Connection(BackupDevice device, string path, string password, BackupRestoreMode mode)
			: base(new BackupBaseInfo(path, password, mode), ConnectionModeFromBackupRestore(mode)) {
			this.device = device;
			this.mode = mode;
		}

		public Connection(ArchiveInfo archiveInfo, BackupRestoreMode mode)
			: base(new BackupBaseInfo(archiveInfo, mode), ConnectionModeFromBackupRestore(mode)) {
			this.mode = mode;
		}

		protected override void Dispose(bool disposing) {
			base.Dispose(disposing);
		}

		/// <summary>
		/// Maps Backup and Restore to the matching connection modes; any other value gives None.
		/// </summary>
		private static DeviceConnectionMode ConnectionModeFromBackupRestore(BackupRestoreMode mode) {
			switch (mode) {
				case BackupRestoreMode.Backup:
					return DeviceConnectionMode.Backup;
				case BackupRestoreMode.Restore:
					return DeviceConnectionMode.Restore;
				default:
					return DeviceConnectionMode.None;
			}
		}

		/// <summary>
		/// Reports Able only when the archive exists, so a backup target that has not been written
		/// yet reports NoDevice here.
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck() {
			if (this.IsValidatedPath) {
				return DeviceConnectPrepareStatus.Able;
			}
			return DeviceConnectPrepareStatus.NoDevice;
		}

		protected override bool DoConnect(IAsyncTaskExecution parentTask, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options) {
			// An Online connection reports success at once, and one already connecting reports
			// failure, so a second call does not start another attempt.
			switch (this.Status) {
				case DeviceConnectionStatus.Online:
					return true;
				case DeviceConnectionStatus.Connecting:
					return false;
			}
			this.Status = DeviceConnectionStatus.Connecting;
			DeviceConnectingEventArgs eventArgs = new DeviceConnectingEventArgs(parentTask, this.Status, parentTask.IsCancelled);
			this.OnBeginConnected(eventArgs);

			try {
				switch (this.mode) {
					case BackupRestoreMode.Restore:
						parentTask.OnStepChanging("LoadInfo", TaskStep.Step1);
						// Runs the device-info load as a step of the parent task; its result
						// decides whether the connection goes Online or Offline.
						bool rsp = parentTask.ExecuteTask(this.device.DeviceInfo.GetLoadTask(null, null));
						if (rsp) {
							parentTask.OnStepChanging("Finished", TaskStep.Step2);
							this.Status = DeviceConnectionStatus.Online;
						} else {
							this.Status = DeviceConnectionStatus.Offline;
						}
						return rsp;
					case BackupRestoreMode.Backup:
						if (!this.Archive.Parent.Exists) {
							this.Archive.Parent.Create();
						}
						// Backup needs a new archive: an existing one leaves the connection
						// Offline, and the method falls through to return false.
						if (!this.Archive.Exists) {
							this.Status = DeviceConnectionStatus.Online;
							return true;
						}
						this.Status = DeviceConnectionStatus.Offline;
						break;
				}
			} catch (Exception error) {
				this.Status = DeviceConnectionStatus.Offline;
System.Diagnostics.Trace.WriteLine("Connect Backup Error: "+error.ToString());
			} finally {
				// Runs on every path, including the early returns inside try, so OnEndConnected
				// always follows OnBeginConnected. OnConnected fires only when the final status is
				// Online.
				eventArgs = new DeviceConnectingEventArgs(parentTask, this.Status, parentTask.IsCancelled);
				if (this.IsOnline) {
					this.OnConnected(eventArgs);
				}
				this.OnEndConnected(eventArgs);
			}
			return false;
		}

		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, ConnectionOptions options) {
			return this.IsValidatedPath;
		}

		protected override bool DoDisConnect(IAsyncTaskExecution task, object userState) {
			// The status goes Offline before the flush, and OnDisConnected is raised even when
			// there is no archive.
			this.Status = DeviceConnectionStatus.Offline;
			ArchiveInfo archive = this.Archive;
			if(archive != null) {
				archive.Flush();
			}
			this.OnDisConnected(EventArgs.Empty);
			return true;
		}

		/// <summary>
		/// Gives the same mapping as ConnectionModeFromBackupRestore for the stored mode.
		/// </summary>
		public DeviceConnectionMode ConnectionMode {
			get {
				switch (this.mode) {
					case BackupRestoreMode.Backup:
						return DeviceConnectionMode.Backup;
					case BackupRestoreMode.Restore:
						return DeviceConnectionMode.Restore;
					default:
						return DeviceConnectionMode.None;
				}
			}
		}

		internal string Path {
			get { return this.DeviceInfo.Path; }
		}

		public new BackupBaseInfo DeviceInfo {
			get { return (BackupBaseInfo)base.DeviceInfo; }
		}

		public ArchiveInfo Archive {
			get { return this.DeviceInfo.Archive; }
		}

		internal bool IsValidatedPath {
			get {
				ArchiveInfo archive = this.Archive;
				return archive != null && archive.Exists;
			}
		}
	}
}
