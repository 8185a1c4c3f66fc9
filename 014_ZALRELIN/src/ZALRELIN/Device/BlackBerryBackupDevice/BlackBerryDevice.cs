/*
 * Presents a BlackBerry backup file as an IMobileDevice in restore mode, exposing its call log,
 * contacts, SMS and photos through the manager properties. Each manager is created on first access
 * and then kept. Each receives this device and reaches the file through FileManager, which is
 * built from the path given to the constructor. Connecting means loading DeviceInfo from that
 * file: Connect waits for the load and marks the device Connected when it succeeds. BeginConnect
 * runs Connect on an AsyncTask.
 */
using System;
using System.IO;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Archive;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	class BlackBerryDevice : IMobileDevice
	{
		private DeviceConnectionStatus status = DeviceConnectionStatus.Disconnected;

		/// <summary>
		/// These manager fields stay null until their properties are first read.
		/// </summary>
		private FileManager fileManager;
		private CalllogManager callLogManager;
		private ContactManager contactManager;
		private SMSManager smsManager;
		private PhotoManager photoManager;

		private string filePath;

		public BlackBerryDevice(string filepath)
		{
			this.filePath = filepath;
		}

		/// <summary>
		/// The interface view returns the same lazily built FileManager as the internal property.
		/// </summary>
		IFileManager IMobileDevice.FileManager
		{
			get { return this.FileManager; }
		}

		/// <summary>
		/// Empty accessors drop any handler, so nothing subscribed here is ever called.
		/// </summary>
		event DeviceShutdowningEventHandler IMobileDevice.Shutdowning
		{
			add { }
			remove { }
		}

		internal FileManager FileManager
		{
			get
			{
				if (this.fileManager == null)
				{
					// Built with the backup file path; the managers read data through this one
					// instance.
					this.fileManager = new FileManager(this, this.filePath);
				}

				return fileManager;
			}
		}

		/// <summary>
		/// The setter ignores the value, so the address is always the backup file path.
		/// </summary>
		public string Address
		{
			get { return filePath; }
			set { }
		}

		public IAppManager AppManager
		{
			get { return null; }
		}

		public IWipeManager WipeManager
		{
			get { return null; }
		}

		public IScanManager ScanManager
		{
			get { return null; }
		}

		public ICalendarManager CalendarManager
		{
			get { return null; }
		}

		public ICallManager CallManager
		{
			get
			{
				if (this.callLogManager == null)
				{
					this.callLogManager = new CalllogManager(this);
				}

				return callLogManager;
			}
		}

		/// <summary>
		/// Only restore, photo import, call log and contact abilities are reported; the properties
		/// for several other features return null or throw NotImplementedException.
		/// </summary>
		public DeviceCapacitabilities Capacitabilities
		{
			get
			{
				return DeviceCapacitabilities.Restore | DeviceCapacitabilities.PhotoImport |
					DeviceCapacitabilities.CallLog | DeviceCapacitabilities.Contact;
			}
		}

		public DeviceConnectionMode ConnectionMode
		{
			get { return DeviceConnectionMode.FileSystem | DeviceConnectionMode.Usb | DeviceConnectionMode.Wifi; }
		}

		public IContactManager ContactManager
		{
			get
			{
				if (this.contactManager == null)
				{
					this.contactManager = new ContactManager(this);
				}

				return contactManager;
			}
		}

		public IDaemonManager DaemonManager
		{
			get { return null; }
		}

		public IDeviceInfo DeviceInfo
		{
			get
			{
				if (this.deviceInfo == null)
				{
					this.deviceInfo = new DeviceInfo(this);
				}

				return deviceInfo;
			}
		}

		public IFtpManager FtpManager
		{
			get { throw new NotImplementedException(); }
		}

		/// <summary>
		/// Becomes true only after a Connect whose DeviceInfo load succeeded.
		/// </summary>
		public bool IsOnline
		{
			get { return this.status == DeviceConnectionStatus.Connected; }
		}

		public bool IsBlockingEvents
		{
			get
			{
				return false;
			}
			set
			{ }
		}

		public bool IsRestoreMode
		{
			get { return true; }
		}

		public bool IsStorageExists
		{
			get { return true; }
		}

		public IMediaLibManager MediaManager
		{
			get { throw new NotImplementedException(); }
		}

		public IMusicManager MusicManager
		{
			get { return null; }
		}

		public IPhotoManager PhotoManager
		{
			get
			{
				if (this.photoManager == null)
				{
					this.photoManager = new PhotoManager(this);
				}

				return photoManager;
			}
		}

		public int Port
		{
			get { return 0; }
		}

		public ISmsManager SmsManager
		{
			get
			{
				if (this.smsManager == null)
				{
					this.smsManager = new SMSManager(this);
				}

				return smsManager;
			}
		}

		public IDataStatistics Statistics
		{
			get { throw new NotImplementedException(); }
		}

		public DeviceConnectionStatus Status
		{
			get { return this.status; }
		}

		private StorageSpaceInfos storageSpaceInfos;

		public IStorageSpaceInfos StorageInfos
		{
			get
			{
				if (this.storageSpaceInfos == null)
				{
					this.storageSpaceInfos = new StorageSpaceInfos(this);
				}

				return storageSpaceInfos;
			}
		}

		public IVideoManager VideoManager
		{
			get { return null; }
		}

		public IDeviceSettings Settings
		{
			get { throw new System.NotImplementedException(); }
		}

		public IRootManager RootManager
		{
			get { throw new System.NotImplementedException(); }
		}

		public IPrivacyManager PrivacyManager
		{
			get { throw new NotImplementedException(); }
		}

		public IRootManager NewestRootManager
		{
			get { return null; }
		}

		public event EventHandler BeginConnected;

		public event ConnectionStepChangedEventHandler ConnectStepChanged;

		public event EventHandler Connected;

		public event EventHandler DisConnected;

		public event EventHandler EndConnected;

		public event EventHandler EnteredRestoreMode;

		public event EventHandler LeavedRestoreMode;

		public event EventHandler Rebooting
		{
			add { }
			remove { }
		}

		public event EventHandler Shutdowning
		{
			add { }
			remove { }
		}

		/// <summary>
		/// Nothing is released here; the FileManager is closed by DisConnect instead.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (disposing)
			{ }
		}

		private DeviceInfo deviceInfo;

		public IAsyncTask BeginConnect(AsyncCallback callback, object state)
		{
			// Connect runs on the task, and the caller's AsyncCallback and state go to the task.
			AsyncTask task = new AsyncTask(this.ConnectWork, null, callback, state);
			task.Start();

			return task;
		}

		private bool ConnectWork(AsyncTask task, object userState)
		{
			return Connect();
		}

		public void CancelConnect()
		{
			var task = this.curTask;
			if (task != null)
			{
				task.Cancel();
			}
			this.curTask = null;
		}

		IAsyncTask curTask;

		public bool Connect()
		{
			// The load goes through the IMobileReadSync view of DeviceInfo, and WaitDone blocks
			// until it ends.
			var task = ((IMobileReadSync)this.DeviceInfo).Load(null, null);
			var result = task.WaitDone();
			// A failed load leaves status unchanged, so IsOnline keeps reporting its earlier
			// value.
			if (result)
			{
				this.status = DeviceConnectionStatus.Connected;
			}
			task = null;

			return result;
		}

		/// <summary>
		/// Ready only when a path was given and the file exists on disk; otherwise None.
		/// </summary>
		public DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			if (!string.IsNullOrEmpty(this.filePath))
			{
				if (File.Exists(this.filePath))
				{
					return DeviceConnectPrepareStatus.DeviceConnectSPrepared;
				}
			}
			return DeviceConnectPrepareStatus.DeviceConnectNone;
		}

		/// <summary>
		/// Closes the backup file and reports success without changing status.
		/// </summary>
		public bool DisConnect()
		{
			this.FileManager.Close();
			return true;
		}

		public bool Eject()
		{
			return false;
		}

		/// <summary>
		/// Cancelling skips the wait; otherwise this call blocks until the connect task ends.
		/// </summary>
		public void EndConnect(IAsyncTask task, bool isCancel)
		{
			if (isCancel)
			{
				task.Cancel();
			}
			else
			{
				task.WaitDone();
			}
		}

		public bool EnterRestoreMode()
		{
			return true;
		}

		public bool Reboot()
		{
			return false;
		}

		public bool Shutdown()
		{
			return false;
		}

		/// <summary>
		/// Returns a new DummyAsyncTask at once; the expected state and the callback are not used.
		/// </summary>
		public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state)
		{
			return new DummyAsyncTask(null, null);
		}

		public System.Drawing.Bitmap GetScreenshot()
		{
			return null;
		}

		public bool LeaveRestoreMode()
		{
			return true;
		}
	}
}
