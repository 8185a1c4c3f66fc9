/*
 * Presents a Symbian phone reached over USB as an IMobileDevice by wrapping a
 * SymbianUSBConnection. The constructor forwards the connection's events with this device as
 * sender, hooks the final connect step, and builds the device info, contact, SMS, storage and
 * statistics objects. File, photo, music and video managers are made on first use, and the media
 * ones are built on top of the file manager. Connecting goes through the connection, whose final
 * step opens the PC Suite session and loads the device info. Features the phone lacks either
 * return null or throw NotSupportedException, so callers must expect both.
 */
using System;
using System.Drawing;
using ZALRELIN.Common;
using ZALRELIN.Device.Connection;
using ZALRELIN.ThirdParty.Nokia;
using WUL.Localization;

namespace ZALRELIN.Device.Symbian {
	internal class SymbianDevice : IMobileDevice, IDisposable {
		#region Variables

		private SymbianUSBConnection connection;
		private bool isDisposed;
		private SymbianDeviceInfo deviceInfo;
		private ContactManager contactManager;
		private SMSManager smsManager;
		private Statistics statistics;
		private FileManager fileManager;
		private PhotoManager photoManager;
		private MusicManager musicManager;
		private MovieManager movieManager;
		private StorageSpaceInfos storageInfo;
		#endregion

		#region Constructors

		public SymbianDevice(SymbianUSBConnection connection) {
			this.connection = connection;
			// Removing the handler before adding it keeps OnFinalConnect attached once, even if
			// this device has already hooked it.
			connection.FinalConnection -= OnFinalConnect;
			connection.FinalConnection += OnFinalConnect;
			// Each lambda reads the event field only when the connection fires, so handlers added
			// to this device after construction are still reached.
			connection.Connected += (sender, e) => Raise(Connected, e);
			connection.DisConnected += (sender, e) => Raise(DisConnected, e);
			connection.BeginConnected += (sender, e) => Raise(BeginConnected, e);
			connection.EndConnected += (sender, e) => Raise(EndConnected, e);
			connection.Shutdowning += (sender, e) => { if (Shutdowning != null) Shutdowning(this, e); };
			// deviceInfo must exist before OnFinalConnect runs, since it supplies the Id and PSN
			// used to open the session.
			deviceInfo = new SymbianDeviceInfo(this, connection.DeviceInfo);
			contactManager = new ContactManager(this);
			smsManager = new SMSManager(this);
			storageInfo = new StorageSpaceInfos(this);
			statistics = new Statistics(this);
		}

		~SymbianDevice() {
			if (!isDisposed) {
				Dispose();
			}
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// The flag is set before the connection is disposed, so a second call or the finalizer
		/// does nothing.
		/// </summary>
		public void Dispose() {
			if (!isDisposed) {
				isDisposed = true;
				connection.Dispose();
			}
		}

		#endregion

		#region Device Connection
		private void OnFinalConnect(object sender, DeviceConnectionEventArgs e) {
			IAsyncTaskExecution task = e.Task;
			// Makes up to 30 attempts, and each failed or cancelled attempt waits 3000 ms, so
			// giving up takes about 90 seconds of waiting. e.Status changes only on success;
			// otherwise it keeps the value it already had.
			for (int i = 0; i < 30; i++) {
				task.OnStepChanging("StartSession", TaskStep.Second);
				if (!task.IsCancelled) {
					if (connection.SDK.Connect(deviceInfo.Id, deviceInfo.PSN)) {
						// Progress 0.1 marks the open session, and the attempt counts as a success
						// only when loading the device info also succeeds.
						task.OnStepChanged(0.1);

						IAsyncTask loadInfo = deviceInfo.Load(null, null);
						if (task.ExecuteTask(loadInfo, "LoadInfo", TaskStep.FiveSeconds, 0.2)) {
							e.Status = DeviceConnectionStatus.Connected;
							return;
						}
					}
				}
				task.Sleep(3000);
			}
		}

		#endregion

		/// <summary>
		/// The connection's events reach the device's handlers with the device as sender.
		/// </summary>
		private void Raise(EventHandler handler, EventArgs e) {
			if (handler != null) {
				handler(this, e);
			}
		}

		#region IMobileDevice Members

		public event EventHandler Connected;
		public event EventHandler DisConnected;
		public event EventHandler BeginConnected;
		public event EventHandler EndConnected;
		public event DeviceShutdowningEventHandler Shutdowning;

		public bool IsOnline {
			get { return connection.IsOnline; }
		}

		public DeviceConnectionStatus Status {
			get { return connection.Status; }
		}

		public DeviceConnectionMode ConnectionMode {
			get { return connection.Mode; }
		}

		/// <summary>
		/// The device id, whose end is the address the device manager lists the phone under.
		/// </summary>
		public string Address {
			get { return deviceInfo.Id; }
		}

		/// <summary>
		/// While set, the connection holds back its events.
		/// </summary>
		public bool IsBlockingEvents {
			get { return connection.IsPreventingEvents; }
			set {
				if (value)
					connection.BeginPreventEvents();
				else
					connection.EndPreventEvents();
			}
		}

		public IAsyncTask BeginConnect(AsyncCallback callback, object state) {
			// Wraps the blocking Connect in a task that is started before it is returned.
			AsyncTask task = new AsyncTask((t, userState) => Connect(), null, callback, state);
			task.Start();
			return task;
		}

		public IAsyncTask WaitReady(WaitReadyState expectState, SyncCompletedHandler callback, object state) {
			return connection.WaitReady(expectState, ConnectionOptions.None, callback, state);
		}

		/// <summary>
		/// Blocks the caller until the connect task finishes. Only a full connect raises the
		/// connection's final step (OnFinalConnect, which opens the PC Suite session) and keeps the
		/// Connected status it sets.
		/// </summary>
		public bool Connect() {
			IAsyncTask task = connection.BeginConnect(DeviceConnectionToStatus.FullyConnected, IntPtr.Zero, ConnectionOptions.None, null, null);
			return task.WaitDone();
		}

		public bool DisConnect() {
			// Blocks until the connection's disconnect task finishes and returns its result.
			IAsyncTask task = connection.DisConnect(null, null);
			return task.WaitDone();
		}

		/// <summary>
		/// The PC Suite gives no restore mode, no reboot and no erase of a Symbian phone.
		/// </summary>
		public bool EnterRestoreMode() {
			return false;
		}

		public bool LeaveRestoreMode() {
			return false;
		}

		public bool Reboot() {
			return false;
		}

		public IWipeManager WipeManager {
			get { return null; }
		}

		public IDeviceConnection Connection {
			get { return connection; }
		}

		public DeviceCapacitabilities Capacitabilities {
			get {
				// This is a fixed set that does not depend on the connected model; managers for
				// unlisted features below are null or throw.
				return DeviceCapacitabilities.Image | DeviceCapacitabilities.SIM | DeviceCapacitabilities.CallGeneration |
					DeviceCapacitabilities.Converting | DeviceCapacitabilities.PIM | DeviceCapacitabilities.Jpg |
					DeviceCapacitabilities.H263 | DeviceCapacitabilities.JavaApp | DeviceCapacitabilities.Png |
					DeviceCapacitabilities.GIF | DeviceCapacitabilities.Unsigned3GppCert | DeviceCapacitabilities.Signed3GppCert |
					DeviceCapacitabilities.Backup;
			}
		}

		public ICallManager CallManager {
			// Symbian does not support call
			get { return null; }
		}

		public IContactManager ContactManager {
			get { return contactManager; }
		}

		public Bitmap GetScreenshot() {
			return null;
		}

		public IAppManager AppManager {
			get { return null; }
		}

		public IDaemonManager DaemonManager {
			get { return null; }
		}

		public SymbianDeviceInfo DeviceInfo {
			get { return deviceInfo; }
		}

		IDeviceInfo IMobileDevice.DeviceInfo {
			get { return deviceInfo; }
		}

		public IFileManager FileManager {
			get {
				// Made on first use and then reused; the video, music and photo managers all build
				// on this instance.
				if (fileManager == null) {
					fileManager = new FileManager(this);
				}
				return fileManager;
			}
		}

		public bool IsStorageExists {
			get {
				// True only when a memory card is reported and its total size is above zero.
				if (StorageInfos.Card != null) {
					return StorageInfos.Card.Total > 0;
				} else {
					return false;
				}
			}
		}

		public IVideoManager VideoManager {
			get {
				if (movieManager == null) {
					// The as cast yields the concrete FileManager, which is the only type the
					// FileManager property ever holds here.
					movieManager = new MovieManager(this.FileManager as FileManager);
				}
				return movieManager;
			}
		}

		public IMusicManager MusicManager {
			get {
				if (musicManager == null) {
					musicManager = new MusicManager(this.FileManager);
				}
				return musicManager;
			}
		}

		public IPhotoManager PhotoManager {
			get {
				if (photoManager == null) {
					photoManager = new PhotoManager(this.FileManager as FileManager);
				}
				return photoManager;
			}
		}

		public IMediaLibManager MediaManager {
			get { return null; }//Symbian does not support media
		}

		public ISmsManager SmsManager {
			get { return smsManager; }
		}

		public IDataStatistics Statistics {
			get {
				// The constructor normally sets this field, so the check only rebuilds it if the
				// field is null.
				if (statistics == null) {
					statistics = new Statistics(this);
				}
				return statistics;
			}
		}

		public IStorageSpaceInfos StorageInfos {
			get { return storageInfo; }
		}

		public ICalendarManager CalendarManager {
			get { return null; }
		}

		public IDeviceSettings Settings {
			get { return null; }
		}

		public IRingtoneManager RingtoneManager {
			// Unlike the null-returning members above, this and the members after it throw
			// NotSupportedException on access.
			get { throw new NotSupportedException(); }
		}

		public IBrowserMarkManager BrowserMarkManager {
			get { throw new NotSupportedException(); }
		}

		public INotesManager NotesManager {
			get { throw new NotSupportedException(); }
		}

		public IRecordingManager RecordingManager {
			get { throw new System.NotSupportedException(); }
		}

		public IVoicemailManager VoicemailManager {
			get { throw new System.NotSupportedException(); }
		}

		public IReminderManager ReminderManager {
			get { throw new System.NotSupportedException(); }
		}

		public IAppDocumentManager AppDocumentManager {
			get { throw new System.NotSupportedException(); }
		}
		#endregion
	}
}
