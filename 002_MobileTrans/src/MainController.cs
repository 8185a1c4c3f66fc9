/*
 * Coordinates a phone-to-phone or phone-to-backup transfer screen. It holds two slots, source and
 * destination, each pointing at a connection control or, in BackupMode, with the source pointing
 * at the restore control. USB notifier callbacks feed DeviceManager, whose insert and remove
 * events are handled on thread-pool threads that fill or clear the slots according to the current
 * mode. Events raised by the slot controls reload content statistics and the copy button's state
 * on the main thread. btnCopy_Click runs the registration, trial and device-limit checks, then
 * starts a TransferController. InitializeComponent must run before ChangeWorkMode, because the
 * slots and transUI are only set there.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MobileTrans.UI;
using MonoMac.AppKit;
using MonoMac.Foundation;
using ZALRELIN.Device;
using ZALRELIN.DeviceManagement;
using System.Threading;
using ZALRELIN.Device.Backup.Archive;
using ZALRELIN.Device.IOS;
using ZALRELIN.Configuration;
using MonoMac.ObjCRuntime;
using ZALRELIN.USBDeviceNotifier;
using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Timers;

namespace MobileTrans
{
	public class MainController : NSWindowDelegate
	{
		/// <summary>
		/// The two concrete connection controllers. The slot fields below point at them, and
		/// ExchangeDevice swaps which one acts as source and which as destination.
		/// </summary>
		private ConnectController sourceConnectController;
		private ConnectController destConnectController;
		/// <summary>
		/// Backup-file control. It becomes the source slot in BackupMode and receives every
		/// restore-mode and restore-list change, whatever the current mode.
		/// </summary>
		private RestoreControl restoreControl;
		/// <summary>
		/// Active source slot, read by every handler. It points at sourceConnectController,
		/// destConnectController after an exchange, or restoreControl in BackupMode. Its events are
		/// re-subscribed whenever it is reassigned.
		/// </summary>
		private IConnectControl sourceDeviceControl;
		private IConnectControl destDeviceControl;
		/// <summary>
		/// Set only in btnCopy_Click, when an unregistered user closes the trial-limit window with
		/// result 1. InitializeComponent resets it to false.
		/// </summary>
		private bool hasTryCopyInTrial;
		private UI.Transface transUI;
		private USBNotifier usbMotifier;
		private TransferController transferCtl;
		/// <summary>
		/// Whether the destination is wiped before transfer. SetClearDestination sets it. Exchange,
		/// destination removal and ExitTranferPage clear it, and GetTransferParam forces it off in
		/// trial runs.
		/// </summary>
		private bool bClearDestinationMobile;
		/// <summary>
		/// Last DeviceManager device count pushed to the UI, refreshed on insert, remove and auto
		/// hosting.
		/// </summary>
		private int deviceInsertCount;
		/// <summary>
		/// Non-null only while btnCopy_Click shows the trial-limit sheet. ModalWindowWillClose and
		/// ShowTrialRegistWindow compare closing windows against it.
		/// </summary>
		private NSWindow trialWnd;
		private UI.TransMode currentMode;
		/// <summary>
		/// Created by btnWipeData_prepare for registered users and null before that. The insert and
		/// remove handlers check it to tell whether a wipe is in progress.
		/// </summary>
		private ZALRELIN.Control.SE.SEControl seController;
		/// <summary>
		/// Devices that reported a reboot that was not cancelled. LoadStatisticsInfo forces one
		/// full reload for the source device found here and then drops it.
		/// </summary>
		private List<IMobileDevice> rebootDevices = new List<IMobileDevice> ();

		/// <summary>
		/// Builds the controllers only. The UI, the USB listener and the window handlers are
		/// attached later by InitializeComponent.
		/// </summary>
		public MainController ()
		{
			deviceInsertCount = 0;
			Console.WriteLine ("MainController initialize...");
			Initialize ();
		}

		/// <summary>
		/// Wiping the device connect.
		/// </summary>
		public event EventHandler WipingDeviceConnect;

		public bool HasTryCopyInTrial {get{return hasTryCopyInTrial;}}

		private void RegisterDeviceEvents ()
		{
			// Detaching first keeps this method from stacking duplicate handlers on the events
			// UnRegisterDeviceEvents covers, since ChangeWorkMode calls it twice. Removing a
			// handler that is not attached does nothing.
			UnRegisterDeviceEvents ();

			if (sourceDeviceControl != null) {
				// Only the source slot gets DeviceStatChanged. Both slots share
				// OnSwitchDeviceClick and OnDeviceContentsLoaded, so either side's switch click
				// and content load are handled the same way.
				sourceDeviceControl.DeviceChanged += OnSourceDeviceChanged;
				sourceDeviceControl.DeviceLoaded += OnSourceDeviceLoaded;
				sourceDeviceControl.DeviceDisConnected += OnSourceDeviceDisConnected;
				sourceDeviceControl.DeviceStatChanged += OnSourceDeviceStatChanged;
				sourceDeviceControl.SwitchAnotherDeviceClick += OnSwitchDeviceClick;
				sourceDeviceControl.DeviceStateLoaded += OnDeviceContentsLoaded;
			}
			if (destDeviceControl != null) {
				destDeviceControl.DeviceChanged += OnDestDeviceChanged;
				destDeviceControl.DeviceLoaded += OnDestDeviceLoaded;
				destDeviceControl.DeviceDisConnected += OnDestDeviceDisConnected;
				destDeviceControl.SwitchAnotherDeviceClick += OnSwitchDeviceClick;
				destDeviceControl.DeviceStateLoaded += OnDeviceContentsLoaded;
			}
		}

		private void UnRegisterDeviceEvents ()
		{
			if (sourceDeviceControl != null) {
				sourceDeviceControl.DeviceChanged -= OnSourceDeviceChanged;
				sourceDeviceControl.DeviceLoaded -= OnSourceDeviceLoaded;
				sourceDeviceControl.DeviceDisConnected -= OnSourceDeviceDisConnected;
				sourceDeviceControl.DeviceStatChanged -= OnSourceDeviceStatChanged;
				sourceDeviceControl.SwitchAnotherDeviceClick -= OnSwitchDeviceClick;
			}
			if (destDeviceControl != null) {
				destDeviceControl.DeviceChanged -= OnDestDeviceChanged;
				destDeviceControl.DeviceLoaded -= OnDestDeviceLoaded;
				destDeviceControl.DeviceDisConnected -= OnDestDeviceDisConnected;
				destDeviceControl.SwitchAnotherDeviceClick -= OnSwitchDeviceClick;
			}
		}

		private void Initialize ()
		{
			// Both slots start as connection controllers with fixed roles. ChangeWorkMode and
			// ExchangeDevice may later repoint them.
			sourceConnectController = new ConnectController ();
			destConnectController = new ConnectController ();
			restoreControl = new RestoreControl ();

			sourceConnectController.DeviceType = DeviceTypes.Source;
			destConnectController.deviceType = DeviceTypes.Destination;
		}

		/// <summary>
		/// Wires the window into the controllers, starts USB listening and routes the modal
		/// windows' close events to ModalWindowWillClose. Until this runs, transUI and both slots
		/// are null.
		/// </summary>
		public void InitializeComponent (UI.Transface ui)
		{
			Console.WriteLine ("MainController IinitializeComponent...");
			transUI = ui;
			//注入控制权
			sourceConnectController.transUI = transUI;
			destConnectController.transUI = transUI;
			restoreControl.transUI = transUI;
			sourceDeviceControl = sourceConnectController;
			destDeviceControl = destConnectController;
			hasTryCopyInTrial = false;
			// From here on, plugging or unplugging a USB device calls the two notifier callbacks,
			// which update the shared device-info table and DeviceManager.
			usbMotifier = new USBNotifier ();
			usbMotifier.SetUSBNotifierConnectCallback (usbNotifierConnectCallback);
			usbMotifier.SetUSBNotifierDisConnectCallback (usbNotifierDisConnectCallback);
			usbMotifier.StartListen ();

			//设置窗体的代理---注册弹窗按钮 OK 和Cancel 状态的处理方式
			transUI.AndroidAuthorizeTipWindow.WillClose += ModalWindowWillClose;
			transUI.USBDebugTipWindow.WillClose += ModalWindowWillClose;
			transUI.AndroidRecommendationWindow.WillClose += ModalWindowWillClose;
			transUI.iOSRecommendationWindow.WillClose += ModalWindowWillClose;
			transUI.AndroidReconnectTipWindow.WillClose += ModalWindowWillClose;
			transUI.ConnectWindow.WillClose += ModalWindowWillClose;
		}

		/// <summary>
		/// Any mode not listed maps to SyroMex, the same as RestoreModeBak.
		/// </summary>
		public BackupFileType switchRestoreMode (UI.RestoreMode restoreMode)
		{
			BackupFileType backupFileType = BackupFileType.SyroMex;

			// For example, RestoreModeBlackBerry yields BackupFileType.BlackBerry and
			// RestoreModeiTunesMusic yields iTunesMusic.
			if (restoreMode == UI.RestoreMode.RestoreModeBak) {
				backupFileType = BackupFileType.SyroMex;
			}else if (restoreMode == UI.RestoreMode.RestoreModeBlackBerry) {
				backupFileType = BackupFileType.BlackBerry;
			}else if (restoreMode == UI.RestoreMode.RestoreModeiTunesFile) {
				backupFileType = BackupFileType.iTunesBackup;
			}else if (restoreMode == UI.RestoreMode.RestoreModeiTunesMusic) {
				backupFileType = BackupFileType.iTunesMusic;
			}else if (restoreMode == UI.RestoreMode.RestoreModeMobileGo) {
				backupFileType = BackupFileType.MobileGo;
			} else {
				backupFileType = BackupFileType.SyroMex;
			}
			return backupFileType;
		}

		/// <summary>
		/// Only stores the type on the restore control. ChangeRestoreMode below also calls
		/// restoreModeChanged so the control can react.
		/// </summary>
		public void setRestoreMode (UI.RestoreMode restoreMode)
		{
			restoreControl.FileType = switchRestoreMode (restoreMode);
		}

		public void ChangeRestoreMode (UI.RestoreMode restoreMode)
		{
			BackupFileType type = switchRestoreMode (restoreMode);
			restoreControl.restoreModeChanged (type);
		}

		public void ChangeSelectRestore (NSDictionary restoreInfo)
		{
			// Statistics are cleared before the new backup list is applied, and the copy button is
			// re-evaluated after, so it never reflects the old selection.
			ResetStatisticsInfo ();
			restoreControl.restoreListChanged (restoreInfo);
			UpdateCopyStatus ();

		}

		/// <summary>
		/// The OneDrive account's device is the restore source as a selected backup's is: its
		/// statistics load against the destination (null clears them).
		/// </summary>
		public void ChangeOneDriveBackup (IMobileDevice device)
		{
			ResetStatisticsInfo ();
			restoreControl.Device = device;
			restoreControl.LoadStatisticsInfo (restoreControl.OppositeDevice, false);
			UpdateCopyStatus ();
		}

		public void ChangeWorkMode (UI.TransMode workMode)
		{
			// Picks the source slot for the mode. Only BackupMode makes the restore control the
			// source. The other listed modes use the source connection controller, and None leaves
			// the slot as it was.
			currentMode = workMode;
			string useStr = string.Empty;
			switch (workMode) {
			case UI.TransMode.RestoreMode:
				useStr = "Use_Backup";
				sourceDeviceControl = sourceConnectController;
				break;
			case UI.TransMode.BackupMode:
				sourceDeviceControl = restoreControl;
				useStr = "Use_Restore";
				break;
			case UI.TransMode.OneClickMode:
				sourceDeviceControl = sourceConnectController;
				useStr = "Use_OneClick";
				break;
			case UI.TransMode.WipeMode:
				sourceDeviceControl = sourceConnectController;
				useStr = "Use_Wipe";
				break;

			}

			// Usage is counted only when one of the cases above matched, so None sends nothing.
			if (!string.IsNullOrEmpty (useStr)) {
				Syromex.CBS.ProductClient.CommIncreaseDataCollect ("HomeSelect", useStr);
			}
			// ExitTranferPage is where these two DeviceManager subscriptions are removed.
			DeviceManager.DeviceInserted += OnDeviceInserted;
			DeviceManager.DeviceRemoved += OnDeviceRemoved;

			restoreControl.ActionWorkModeChange (workMode);

			// With None, no devices are auto-assigned and no statistics load. WipeMode assigns
			// devices but skips statistics, since a wipe has no transfer content to count.
			if (workMode != TransMode.None) {
				RegisterDeviceEvents ();
				AutoHostDevices ();

				if (workMode != TransMode.WipeMode) {
					LoadStatisticsInfo(false);
				}

			}

			
			// This runs for every mode, None included, so the slot events stay wired even when
			// nothing is auto-hosted.
			RegisterDeviceEvents ();
		}
			
		public void ExitTranferPage ()
		{
			// Handlers for changed, loaded, disconnected and switch events are detached first, so
			// clearing the devices below does not reach them.
			UnRegisterDeviceEvents ();
			sourceDeviceControl.Device = 
			destDeviceControl.Device =
			sourceDeviceControl.OppositeDevice =
			destDeviceControl.OppositeDevice = null;
			destDeviceControl.CurrentPage =
			sourceDeviceControl.CurrentPage = ConnectionPageType.Welcome;
			// Undoes any ExchangeDevice role swap and any BackupMode repointing, so the next
			// ChangeWorkMode starts from the default slots.
			sourceConnectController.deviceType = DeviceTypes.Source;
			destConnectController.deviceType = DeviceTypes.Destination;
			sourceDeviceControl = sourceConnectController;
			destDeviceControl = destConnectController;
			sourceDeviceControl.ResetStatisticsInfo ();

			DeviceManager.DeviceInserted -= OnDeviceInserted;
			DeviceManager.DeviceRemoved -= OnDeviceRemoved;
			currentMode = TransMode.None;
			bClearDestinationMobile = false;
			transUI.ChangeDestinationClearState (false);
		}

		/// <summary>
		/// Matches the picked entry by the "ID" key that getOtherDevice writes. For the source side
		/// it acts only in OneClick, Restore and Wipe modes, and for the destination only in
		/// OneClick and Backup modes; other modes just log.
		/// </summary>
		public void DeviceSelectChanged (NSDictionary deviceInfo, UI.MobileIdentifier nMobileID)
		{
			IMobileDevice[] listDevice = DeviceManager.Devices.ToArray ();
			foreach (var device in listDevice) {
				NSString tmpString = new NSString ("ID");
				if (device.DeviceInfo.Id == ((NSString)deviceInfo.ObjectForKey (tmpString)).ToString ()) {
					if (nMobileID == UI.MobileIdentifier.Source) {
						if (currentMode == UI.TransMode.OneClickMode || currentMode == UI.TransMode.RestoreMode) {
							sourceDeviceControl.ResetStatisticsInfo ();
							if (currentMode == TransMode.RestoreMode) {
								// In RestoreMode the destination is a backup device created from
								// the chosen phone, so selecting a source also replaces the
								// destination.
								destDeviceControl.Device = BackupFileManager.CreateDevice (device);

							}
							sourceDeviceControl.Device = device;
							// The first argument becomes the source slot's opposite and the second
							// the destination's, which links each slot to the other's device.
							SetControlOppsiteDevice (destDeviceControl.Device, sourceDeviceControl.Device);
						} else if (currentMode == UI.TransMode.WipeMode) {
							sourceDeviceControl.ResetStatisticsInfo ();
							sourceDeviceControl.Device = device;
							SetControlOppsiteDevice (destDeviceControl.Device, sourceDeviceControl.Device);
						} else {
							Console.WriteLine ("can't to set source");
						}
					} else {
						if (currentMode == UI.TransMode.OneClickMode || currentMode == UI.TransMode.BackupMode) {
							destDeviceControl.Device = device;
							SetControlOppsiteDevice (device, sourceDeviceControl.Device);
						}else {
							Console.WriteLine ("can't to set DEST");
						}
					}
				}
			}
		}

		/// <summary>
		/// Lists the connected devices not already in a slot that the mode lets the user change, as
		/// dictionaries with DisplayName and ID. Returns null when the mode is None.
		/// </summary>
		public NSArray getOtherDevice ()
		{
			if (currentMode != TransMode.None) {
				IMobileDevice[] listDevice = DeviceManager.Devices.ToArray ();
				NSMutableArray tmpArray = new NSMutableArray ();

				foreach (var device in listDevice) {
					if (currentMode == UI.TransMode.OneClickMode) {
						if (sourceDeviceControl.Device == device) {
							continue;
						}
						if (destDeviceControl.Device == device) {
							continue;
						}
					} else if (currentMode == UI.TransMode.RestoreMode || currentMode == UI.TransMode.WipeMode) {
						if (sourceDeviceControl.Device == device) {
							continue;
						}
					} else if (currentMode == UI.TransMode.BackupMode) {
						if (destDeviceControl.Device == device) {
							continue;
						}
					}
					object[] objValue = { device.DeviceInfo.DisplayName, device.DeviceInfo.Id };
					object[] objKey = { "DisplayName", "ID" };
					NSDictionary objRet = NSDictionary.FromObjectsAndKeys (objValue, objKey);

					tmpArray.Add (objRet);
				}
				return tmpArray;
			}

			return null;
		}

		public void AddBlackBerryBackupSearchPath (NSString searchPath)
		{
			restoreControl.btnAddFilePath_Click (searchPath);
		}

		public void DeleteBackupFile (NSDictionary deleteFile)
		{
			restoreControl.tsMenuDelete_Click (deleteFile);
			UpdateCopyStatus ();
		}
		/// <summary>
		/// 改变itunesMusic更多项的选择状态.
		/// </summary>
		/// <param name="selects">Selects.</param>
		public void ChangeiTunesMusicSelects (NSArray selects)
		{
			restoreControl.PlayListItemCheckEvent (selects);
		}

		/// <summary>
		/// Recursively converts a USB info dictionary to managed types. "DeviceInterface" holds an
		/// array of dictionaries, which becomes a list of converted dictionaries. NSNumber values
		/// become their string form, and anything else becomes ToString. Keys that throw on
		/// ToString or are empty are skipped, and for a repeated key the first value wins.
		/// </summary>
		public Dictionary<string,object> getDictionaryFromNSDictionary (NSDictionary usbDeviceInfo)
		{
			Dictionary<string,object> infoDic = new Dictionary<string, object> ();
			foreach (var item in usbDeviceInfo.Keys) {
				string key = string.Empty;
				try {
					key = item.ToString ();
				} catch (System.NullReferenceException) {
					continue;
				}
				if (string.IsNullOrEmpty (key)) {
					continue;
				}
				if (key.CompareTo ("DeviceInterface") == 0) {
					NSArray obj = (NSArray)usbDeviceInfo.ObjectForKey (new NSString ("DeviceInterface"));
					NSDictionary[] dicarr = NSArray.ArrayFromHandle<NSDictionary> (obj.Handle);
					List<Dictionary<string,object>> linkok = new List<Dictionary<string, object>> ();
					foreach (var a in dicarr) {
						var m = this.getDictionaryFromNSDictionary (a);
						linkok.Add (m);
					}
					if (!infoDic.ContainsKey (key)) {
						infoDic.Add (key, linkok);
					}
				} else {
					NSObject obj1 = usbDeviceInfo.ObjectForKey (item);
					object obj2 = null;
					var a = new Class (obj1.ClassHandle);
					string className = a.Name;
					if (new Class (obj1.ClassHandle).Name.CompareTo ("NSNumber") == 0) {
						NSNumber a1 = (NSNumber)obj1;
						obj2 = a1.StringValue;
					} else {
						obj2 = usbDeviceInfo.ObjectForKey (item).ToString ();
					}
					if (!infoDic.ContainsKey (key)) {
						infoDic.Add (key, obj2);
					}
				}
			}
			return infoDic;
		}

		public void usbNotifierConnectCallback (NSDictionary usbDeviceInfo)
		{
			CBSLoger loger1 = CBSLoger.GetInstance ();
			loger1.SaveLog ();
			DeviceListenerUtils.Start ();

			// Every one of these keys is read and cast as an NSString. locationID serves as the
			// device's index in the shared table and in DeviceManager.
			string MobileIndex = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("locationID"))).ToString ();
			string MobileModel = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("USB Product Name"))).ToString ();
			string MobileSerial = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("USB Serial Number"))).ToString ();
			string MobileIdProduct = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("idProduct"))).ToString ();
			string MobileIdVender = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("idVendor"))).ToString ();
			Dictionary<string, object> tmpDic = getDictionaryFromNSDictionary (usbDeviceInfo);
			// Replaces any earlier entry for the same locationID, so re-plugging into the same
			// port refreshes the stored info instead of failing on a duplicate key.
			if (DeviceHelper.allDeviceInfoDic.ContainsKey (MobileIndex)) {
				DeviceHelper.allDeviceInfoDic.Remove (MobileIndex);
			}
			DeviceHelper.allDeviceInfoDic.Add (MobileIndex, tmpDic);

			// Vendor and product IDs are parsed as decimal integers, so a non-numeric string
			// throws FormatException here. The final true marks an arrival.
			DeviceManager.OnDeviceArrival (MobileIndex, "null", Int32.Parse (MobileIdVender), Int32.Parse (MobileIdProduct), MobileSerial,true);
			Console.Write ("device:" + MobileModel + " insert \n");
		}

		public void usbNotifierDisConnectCallback (NSDictionary usbDeviceInfo)
		{
			// The same five keys are read as on arrival. The model name is only logged.
			string MobileIndex = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("locationID"))).ToString ();
			string MobileModel = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("USB Product Name"))).ToString ();
			string MobileSerial = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("USB Serial Number"))).ToString ();
			string MobileIdProduct = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("idProduct"))).ToString ();
			string MobileIdVender = ((NSString)usbDeviceInfo.ObjectForKey (new NSString ("idVendor"))).ToString ();
			// Removal goes through the same call as arrival, with the flag set to false, once the
			// device has left the list that the hub's scan finds.
			DeviceHelper.allDeviceInfoDic.Remove (MobileIndex);
			DeviceManager.OnDeviceArrival(MobileIndex, "null", Int32.Parse(MobileIdVender), Int32.Parse(MobileIdProduct), MobileSerial,false);
			Console.Write("device:" + MobileModel + " remove \n");
		}

		private void iTunesAppUtils_Quitting (object sender, EventArgs e)
		{
			// Forces every statistic to be re-read rather than reused.
			LoadStatisticsInfo (true);
		}


		//DeviceManager
		void OnDeviceInserted (IMobileDevice device)
		{
			Console.WriteLine ("OnDeviceInserted... " + device.DeviceInfo.SerialNumber);
			// Devices already in a slot are ignored. The rest are handled on a pool thread, since
			// the wipe path connects the device and waits for its info to load.
			if ((device != destDeviceControl.Device) && (device != sourceDeviceControl.Device)) {
				ThreadPool.QueueUserWorkItem (SafeDeviceInserted, device);
			}
		}

		void OnDeviceRemoved (IMobileDevice device)
		{
			Console.WriteLine ("OnDeviceRemoved...");
			ThreadPool.QueueUserWorkItem (SafeDeviceRemoved, device);
		}

		void SafeDeviceInserted (object state)
		{
			IMobileDevice device = state as IMobileDevice;
			// The slots are checked again because another insert or removal may have filled them
			// between queueing and running.
			if ((device != destDeviceControl.Device) && (device != sourceDeviceControl.Device)) {
				try {
					Console.WriteLine ("SafeDeviceInserted... " + device.DeviceInfo.SerialNumber);
					// OneClick fills the destination first and then the source. Restore fills only
					// the source, and Backup fills only the destination and cross-links the
					// opposites.
					if (currentMode == UI.TransMode.OneClickMode) {
						if (destDeviceControl.Device == null) {
							destDeviceControl.Device = device;
						} else if (sourceDeviceControl.Device == null) {
							sourceDeviceControl.Device = device;
						}
					} else if (currentMode == UI.TransMode.RestoreMode) {
						if (sourceDeviceControl.Device == null) {
							sourceDeviceControl.Device = device;
						}
					} else if (currentMode == UI.TransMode.BackupMode) {
						if (destDeviceControl.Device == null) {
							destDeviceControl.Device = device;
							destDeviceControl.OppositeDevice = sourceDeviceControl.Device;
							sourceDeviceControl.OppositeDevice = device;
						}

					} else if (currentMode == UI.TransMode.WipeMode) {
						// During a wipe, only an iPhone whose PSN matches the current source,
						// compared case-insensitively, is taken. It replaces the source and
						// re-arms the wipe. Any other device is ignored, and the count and UI are
						// not updated.
						if (seController != null && seController.getDeviceisWipeState ()) {
							if (sourceDeviceControl.Device != null && device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone) {
								device.Connect ();
								device.DeviceInfo.Load (null, null).WaitDone ();
								if (device.DeviceInfo.PSN.ToLower () == sourceDeviceControl.Device.DeviceInfo.PSN.ToLower ())
								{
									sourceDeviceControl.Device = device;
									seController.SEControl_setPara (device, transUI,WipeLevel.Standard);
									seController.SEControl_WipingDeviceConnect (this, System.EventArgs.Empty);
								}
							}
							return;
						} else if (sourceDeviceControl.Device == null) {
							sourceDeviceControl.Device = device;
						}
					}

					deviceInsertCount = DeviceManager.Devices.Count;
					Console.WriteLine("after Inserted device count = {0}", deviceInsertCount);

					if(transUI!=null)
					{
						transUI.ChangeMobieConnectCount(deviceInsertCount);
						transUI.ChangeFlipEnabled(deviceInsertCount>0);
					}
				} catch (Exception) {
				}
			}
		}

		void SafeDeviceRemoved (object state)
		{
			IMobileDevice device = state as IMobileDevice;	
			Console.WriteLine ("SafeDeviceRemoved...");
			try {
				// While an iPhone is being wiped, removals are ignored completely. The source slot
				// keeps its device, so the matching re-insert handled in SafeDeviceInserted can
				// resume the wipe.
				if (sourceDeviceControl.Device != null
					&& sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone
					&& seController != null && seController.getDeviceisWipeState ()) {
					return ;
				} else if (sourceDeviceControl.Device == device) {
					sourceDeviceControl.Device = null;
				} else if (destDeviceControl.Device == device) {
					destDeviceControl.Device = null;
					// Losing the destination also drops any pending request to wipe it before
					// transfer.
					bClearDestinationMobile = false;
					transUI.ChangeDestinationClearState (false);
				}

				deviceInsertCount = DeviceManager.Devices.Count;
				// Remaining devices may fill the slot just emptied, following the same mode rules
				// as when the mode was chosen.
				AutoHostDevices ();

				if (seController!=null) {
					seController.deviceDisConnectWhenWipe ();
				}

				if(transUI!=null)
				{
					transUI.ChangeMobieConnectCount(deviceInsertCount);
					transUI.ChangeFlipEnabled(deviceInsertCount>0);
				}
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Parameter names are reversed relative to their targets. The first argument is stored as
		/// the source slot's opposite and the second as the destination's.
		/// </summary>
		private void SetControlOppsiteDevice (IMobileDevice sourceOppositeDevice, IMobileDevice destOppositeDevice)
		{
			destDeviceControl.OppositeDevice = destOppositeDevice;
			sourceDeviceControl.OppositeDevice = sourceOppositeDevice;
		}

		public void AutoHostDevices ()
		{
			var devices = DeviceManager.Devices.ToArray ();
			// Used only to count a third device that finds no free slot in OneClick mode.
			bool bMoreThanTwo = (devices.Length > 2) ? true : false;
			int mobileConnectCount = 0;
			deviceInsertCount = DeviceManager.Devices.Count;
			if(transUI!=null)
			{
				transUI.ChangeMobieConnectCount(deviceInsertCount);
				transUI.ChangeFlipEnabled(deviceInsertCount>0);
			}
			foreach (var device in devices) {
				if (currentMode == UI.TransMode.OneClickMode) {
					// Devices whose platform is unknown are neither hosted nor counted.
					if (device.DeviceInfo.OSPlatform == MobilePlatformID.Unknown) {
						continue;
					}
					mobileConnectCount++;
					//Not on the result page show
					if (destDeviceControl.CurrentPage == ConnectionPageType.Welcome) {
						// A Windows Phone is kept out of the destination while the source is
						// empty. For example, with both slots empty, an Android phone goes to the
						// destination, but a Windows Phone falls through and becomes the source.
						bool bCanSetasTarget = (sourceDeviceControl.Device == null) && (device.DeviceInfo.OSPlatform == MobilePlatformID.WindowsPhone);

						if (!bCanSetasTarget) {

						if (sourceDeviceControl.Device != device) {
							if (destDeviceControl.Device == null) {
								destDeviceControl.Device = device;
								continue;
							}
						}
					}

					}
					//if dest is existed, then try to set it as source device
					if (sourceDeviceControl.CurrentPage == ConnectionPageType.Welcome
						&& destDeviceControl.Device != device
						&& sourceDeviceControl.Device == null) {
						sourceDeviceControl.Device = device;
					} else if (bMoreThanTwo) {
						Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect("ThirdDevice", device.DeviceInfo.Manufacturer + "_" + device.DeviceInfo.Model);
					}
				} else if (currentMode == UI.TransMode.RestoreMode) {
					// Restore, Backup and Wipe modes fill at most one empty slot per call. The
					// loop stops at the first device placed.
					if (sourceDeviceControl.CurrentPage == ConnectionPageType.Welcome) {
						if (sourceDeviceControl.Device == null) {
							sourceDeviceControl.Device = device;
							SetControlOppsiteDevice (destDeviceControl.Device, sourceDeviceControl.Device);
							break;
						}
					}
				} else if (currentMode == UI.TransMode.BackupMode) {
					if (destDeviceControl.CurrentPage == ConnectionPageType.Welcome) {
						if (destDeviceControl.Device == null) {
							destDeviceControl.Device = device;
							SetControlOppsiteDevice (device, sourceDeviceControl.Device);
							break;
						}
					}
				}else if (currentMode == UI.TransMode.WipeMode) {
					// A device parked in SeDevice by btnCopy_Click, after a transfer the user
					// chose to follow with a wipe, takes precedence and is used only once.
					if(sourceDeviceControl.SeDevice!=null){
						sourceDeviceControl.Device = sourceDeviceControl.SeDevice;
						sourceDeviceControl.SeDevice = null;
						break;
					}else if(sourceDeviceControl.CurrentPage == ConnectionPageType.Welcome){
						if (sourceDeviceControl.Device == null) {
							sourceDeviceControl.Device = device;
							SetControlOppsiteDevice (destDeviceControl.Device, sourceDeviceControl.Device);
							break;

						}
					
					}
				}

			}
		}

		void LoadStatisticsInfo (bool forceReload)
		{
			// A source that rebooted since its last load is reloaded in full once, even when the
			// caller asked for a plain load.
			if (rebootDevices.Contains (sourceDeviceControl.Device))
			{
				forceReload = true;
				rebootDevices.Remove (sourceDeviceControl.Device);
			}
			if (destDeviceControl != null) {
				// The source control loads its counts against the destination device, which may be
				// null.
				sourceDeviceControl.LoadStatisticsInfo (destDeviceControl.Device, forceReload);
			}
		}

		void ResetStatisticsInfo ()
		{
			sourceDeviceControl.ResetStatisticsInfo ();
		}

		void UpdateCopyStatus ()
		{
			// Copy is enabled only when the source statistics are loaded, both slots are on their
			// info page, and at least one content type is selected. HaveCopy is read only once the
			// first three hold.
			bool enableCopy = sourceDeviceControl.StatLoaded &&
			                  (sourceDeviceControl.CurrentPage == ConnectionPageType.Info &&
			destDeviceControl.CurrentPage == ConnectionPageType.Info);
			if (enableCopy) {
				bool bHaveCopy = sourceDeviceControl.HaveCopy;
				enableCopy &= bHaveCopy;
			}
			if(transUI !=null ){
			transUI.ChangeStartCopyEnabled (enableCopy);
			}
		}
		/// <summary>
		/// On the source device changed.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Argument</param>
		void OnSourceDeviceChanged (object sender, EventArgs e)
		{
			if (sourceDeviceControl.Device == null) {
				ResetStatisticsInfo ();
			}
		}
		/// <summary>
		/// On the source device loaded.
		/// </summary>
		/// <param name="sender">Sender.</param>
		/// <param name="e">Argument</param>
		void OnSourceDeviceLoaded (object sender, EventArgs e)
		{
			// Statistics and the copy button are updated on the main thread. The slot changes
			// below run on the calling thread.
			InvokeOnMainThread (() => {
				if (currentMode != UI.TransMode.WipeMode) {
					LoadStatisticsInfo (false);
					UpdateCopyStatus ();
				}
				});

			// In RestoreMode the destination is rebuilt as a backup device from the loaded source.
			// In WipeMode the start button is enabled and storage is loaded asynchronously for the
			// capacity display.
			if (currentMode == TransMode.RestoreMode) {
				if (sourceDeviceControl.Device != null) {
					destDeviceControl.Device = BackupFileManager.CreateDevice (sourceDeviceControl.Device);
					SetControlOppsiteDevice (destDeviceControl.Device, sourceDeviceControl.Device);
				}
			}
			else if (currentMode == TransMode.WipeMode) {
				if (sourceDeviceControl.Device != null) {
					SetControlOppsiteDevice (destDeviceControl.Device, sourceDeviceControl.Device);
					transUI.ChangeStartCopyEnabled (true);
					sourceDeviceControl.Device.StorageInfos.Load (GetStorageInfosCompletedHandler, null);

				}	
			}
		}

		void GetStorageInfosCompletedHandler (object sender, SyncCompletedEventArgs e)
		{
			try {
				
				if (currentMode == TransMode.WipeMode) {
					if(sourceDeviceControl.Device != null){
						IStorageSpaceInfos device=sourceDeviceControl.Device.StorageInfos;
						// Capacity is the card total, plus the external card for Android versions
						// whose major is at most 4 and minor below 4. For example, 4.3 adds the
						// external card, while 4.4 and 5.0 do not.
						long totalSize =device.Card.Total;
						if (sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android 
							&& sourceDeviceControl.Device.DeviceInfo.OSVersionCode.Major <= 4
							&& sourceDeviceControl.Device.DeviceInfo.OSVersionCode.Minor < 4) {
							totalSize += (device.ExternalCard != null)
								? device.ExternalCard.Total : 0;
						}
						transUI.ChangeMobileTotalCapacity(MobileTrans.UI.MobileIdentifier.Source,totalSize);
					}


				}
			} catch (Exception) {

			}


		}
			
		void OnSourceDeviceDisConnected (object sender, EventArgs e)
		{
			// Statistics are cleared and the copy button refreshed on the main thread. The wipe
			// start button is switched off on the calling thread.
			InvokeOnMainThread (() => {
				ResetStatisticsInfo ();
				UpdateCopyStatus ();
			});
			if (currentMode == TransMode.WipeMode) {
				if (sourceDeviceControl.Device != null) {
					transUI.ChangeStartCopyEnabled (false);
				}
			}
		}

		void OnSourceDeviceStatChanged (object sender, EventArgs e)
		{
			InvokeOnMainThread (() => {
				UpdateCopyStatus ();
			});
		}

		void OnDestDeviceLoaded (object sender, EventArgs e)
		{
			Console.WriteLine ("OnDestDeviceLoaded");
			InvokeOnMainThread (() => {
				LoadStatisticsInfo (false);
				UpdateCopyStatus ();
			});
		}

		void OnDestDeviceDisConnected (object sender, EventArgs e)
		{
			InvokeOnMainThread (() => {
				UpdateCopyStatus ();
			});
			// In RestoreMode the destination is always derived from the source. Losing it
			// recreates it from the current source, or clears it when no source remains.
			if (currentMode == TransMode.RestoreMode) {
				if (sourceDeviceControl.Device != null) {
					destDeviceControl.Device = BackupFileManager.CreateDevice (sourceDeviceControl.Device);
				} else {
					destDeviceControl.Device = null;
				}
			}
		}

		void OnDestDeviceChanged (object sender, EventArgs e)
		{
			InvokeOnMainThread (() => {
				LoadStatisticsInfo (false);
				UpdateCopyStatus ();
			});
		}

		void OnDeviceContentsLoaded (object sender, EventArgs e)
		{
			InvokeOnMainThread (() => {
				UpdateCopyStatus ();
			});
		}

		/// <summary>
		/// Runs on a pool thread from btnExchange_Click. It swaps the slot references, then moves
		/// the source handlers and the destination handlers to the controls that now hold those
		/// roles, so each event keeps reaching the right handler.
		/// </summary>
		void ExchangeDevice (object state)
		{
			Console.WriteLine ("ExchangeDevice...");
			IConnectControl tempControl = sourceDeviceControl;
			IConnectControl destConnectControl = destDeviceControl;

			sourceDeviceControl = destConnectControl;
			destDeviceControl = tempControl;

			tempControl.DeviceChanged -= OnSourceDeviceChanged;
			tempControl.DeviceLoaded -= OnSourceDeviceLoaded;
			tempControl.DeviceDisConnected -= OnSourceDeviceDisConnected;
			tempControl.DeviceStatChanged -= OnSourceDeviceStatChanged;
			tempControl.SwitchAnotherDeviceClick -= OnSwitchDeviceClick;

			sourceDeviceControl.DeviceChanged += OnSourceDeviceChanged;
			sourceDeviceControl.DeviceLoaded += OnSourceDeviceLoaded;
			sourceDeviceControl.DeviceDisConnected += OnSourceDeviceDisConnected;
			sourceDeviceControl.DeviceStatChanged += OnSourceDeviceStatChanged;
			sourceDeviceControl.SwitchAnotherDeviceClick += OnSwitchDeviceClick;

			destConnectControl.DeviceChanged -= OnDestDeviceChanged;
			destConnectControl.DeviceLoaded -= OnDestDeviceLoaded;
			destConnectControl.DeviceDisConnected -= OnDestDeviceDisConnected;
			destConnectControl.SwitchAnotherDeviceClick -= OnSwitchDeviceClick;

			destDeviceControl.DeviceChanged += OnDestDeviceChanged;
			destDeviceControl.DeviceLoaded += OnDestDeviceLoaded;
			destDeviceControl.DeviceDisConnected += OnDestDeviceDisConnected;
			destDeviceControl.SwitchAnotherDeviceClick += OnSwitchDeviceClick;

			// Both slots must hold ConnectController instances here. Their roles are reset to
			// match the new positions before the UI is redrawn and statistics reload.
			ConnectController srcControl = sourceDeviceControl as ConnectController;
			ConnectController dstControl = destDeviceControl as ConnectController;
			srcControl.deviceType = DeviceTypes.Source;
			dstControl.deviceType = DeviceTypes.Destination;

			srcControl.RefreshUI ();
			dstControl.RefreshUI ();
			LoadStatisticsInfo (false);
			UpdateCopyStatus ();

			// A wipe request made for the old destination is dropped, since it now points at the
			// other device.
			bClearDestinationMobile = false;
			transUI.ChangeDestinationClearState(false);
		}

		public void SetClearDestination(bool bClear)
		{
			// Turning clearing on asks for confirmation only when some content is selected, and
			// only a result of 1 sets the flag. With nothing selected the flag is set directly,
			// and passing false always clears it.
			bool clearDestination = false;
			if(bClear == true)
			{
				NSArray items = GetSelectedContent ();
				if(items.Count>0)
				{
					// Reached only when content is selected, and it reads the destination's
					// display name, so a destination device must be present.
					string deviceTitle = destDeviceControl.Device.DeviceInfo.DisplayName;

					NSAlert alert=  transUI.ClearDataAlert(items,deviceTitle);
					int confirm =  alert.RunSheetModal(transUI.ConnectWindow);
					if(confirm == 1)
					{
						clearDestination = true;
					}
				}
				else
				{
					clearDestination = bClear;
				}
					
			}

			bClearDestinationMobile = clearDestination;
			transUI.ChangeDestinationClearState(clearDestination);
		}
			
		public void btnExchange_Click(object sender, EventArgs e)
		{
			ThreadPool.QueueUserWorkItem(ExchangeDevice);
		}

        /// <summary>
        /// The slot for the given side must be a ConnectController for the retry to run.
        /// </summary>
        public void ReConnectDevice(DeviceTypes type)
        {
            if (type == DeviceTypes.Destination) {
                ConnectController connt = destDeviceControl as ConnectController;
                connt.TryConnectDevice ();
            } else {
                ConnectController connt = sourceDeviceControl as ConnectController;
                connt.TryConnectDevice ();
            }
        }

        public void CancelConnectDevice(DeviceTypes type)
        {
            if (type == DeviceTypes.Destination)
            {
                ConnectController connt = destDeviceControl as ConnectController;
                connt.CancelCurTask();
            }
            else
            {
                ConnectController connt = sourceDeviceControl as ConnectController;
                connt.CancelCurTask();
            }
        }

		public void SetTransContentEnabled (TransferContent content, bool enabled)
		{
			// Ignored until the source has a device. Every change refreshes the copy button.
			if (sourceDeviceControl != null && 
				sourceDeviceControl.Device != null) {
				sourceDeviceControl.SetTransferContentChecked (content, enabled);
				UpdateCopyStatus ();
			}
		}

        public  MobileTrans.UI.MobileSystemType GetDeviceType(UI.MobileIdentifier nMobileID)
        {
            // Anything other than iPhone or Android, or a missing device or info, yields Others.
            MobileTrans.UI.MobileSystemType retDeviceType = MobileTrans.UI.MobileSystemType.Others;
            if (nMobileID == UI.MobileIdentifier.Dest && destDeviceControl.Device != null
                && destDeviceControl.Device.DeviceInfo != null)
            {
                if (destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {
                    retDeviceType = MobileTrans.UI.MobileSystemType.iOS;
                }else if(destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    retDeviceType = MobileTrans.UI.MobileSystemType.Android;
                }
            }
            else if (nMobileID == UI.MobileIdentifier.Source && sourceDeviceControl.Device != null
                && sourceDeviceControl.Device.DeviceInfo != null)
            {
                if (sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
                {
                    retDeviceType = MobileTrans.UI.MobileSystemType.iOS;
                }
                else if (sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android)
                {
                    retDeviceType = MobileTrans.UI.MobileSystemType.Android;
                }
            }

            return retDeviceType;
        }

		public void ForceReloadDevice ()
		{
			// Reloads only when both slots are filled.
			if ((sourceDeviceControl.Device != null) && (destDeviceControl.Device != null)) {
				LoadStatisticsInfo (true);
			}
		}

		private TransferParam GetTransferParam(bool isTrialVersion)
		{
			TransferParam param = sourceDeviceControl.GetTransferParam ();
			// btnCopy_Click passes bFreeTrial here, so clearing is off whenever that flag is true.
			param.CleanBeforeTransfer = (isTrialVersion)? false : bClearDestinationMobile;//temporary limit clear data in trial version
			return param;
		}

		private int ShowConfirmInfo()
		{
			string srcName = string.Empty;
			string destName = string.Empty;
			if(sourceDeviceControl.Device != null)
				srcName = sourceDeviceControl.Device.DeviceInfo.DisplayName;
			if(destDeviceControl.Device != null)
				destName = destDeviceControl.Device.DeviceInfo.DisplayName;
			
			NSAlert alert=  transUI.ConfirmContentAlert(srcName,destName);
			// btnCopy_Click proceeds only when this sheet returns 1.
			return alert.RunSheetModal(transUI.ConnectWindow);
		}

		/// <summary>
		/// Keeps a per-destination transfer count as "IMEI:count|" entries. For example, with
		/// "A:2|B:1|" stored, a transfer to B yields "A:2|B:2|" and one to C appends "C:1|".
		/// Nothing is recorded in RestoreMode or for unregistered users.
		/// </summary>
		private void saveDeviceInfo(bool IsRegistered)
		{
			if (currentMode != TransMode.RestoreMode) {
			if(IsRegistered) {
				ZALRELIN.Device.IMobileDevice device = destDeviceControl.Device;
				string devInfo = LimitCommonUtil.GetDeviceInfosFromRegedit ();

				if (string.IsNullOrEmpty (devInfo)) {
					// An empty store starts a new record with this device at count 1.
					LimitCommonUtil.SetDeviceInfosFromRegedit (
						device.DeviceInfo.IMEI + ":" + 1 + "|"
					);
				} else {
					string[] devItems = devInfo.Split ('|');
					StringBuilder strBulid = new StringBuilder ();
					bool isDestDeviceRegistered = false;

					foreach (string item in devItems) {
						if (string.IsNullOrEmpty (item)) {
							continue;
						}
						string[] devItem = item.Split (':');
						if (devItem [0] == device.DeviceInfo.IMEI) {
							int cnt = int.Parse (devItem [1]);
							cnt++;
							strBulid.Append (devItem [0] + ":" + cnt + "|");
							isDestDeviceRegistered = true;
						} else {
							strBulid.Append (devItem [0] + ":" + devItem [1] + "|");
						}
					}

					if (!isDestDeviceRegistered) {
						strBulid.Append (device.DeviceInfo.IMEI + ":" + 1 + "|");
					}

					LimitCommonUtil.SetDeviceInfosFromRegedit (strBulid.ToString ());
				}
			}}
		}

		/// <summary>
		/// before the task is finished
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// <param name="nTaskID">erase task ID</param>
		public void btnWipeData_prepare(object sender, EventArgs e, int nTaskID)
		{
			// Only registered users get a wipe controller. Each call builds a new one bound to the
			// source connection controller with the given task ID and the standard wipe level.
			AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
			bool bRegistered = appDelegate.IsRegistered ();

			if(bRegistered){
			seController =new ZALRELIN.Control.SE.SEControl (sourceConnectController);
			seController.eraseTaskID = nTaskID;
			seController.SEControl_setPara(sourceDeviceControl.Device,transUI,WipeLevel.Standard);
			seController.prepareWipeData ();

			}

		}
		
		/// <summary>
		/// when erase task is running ....
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		public void btnWipeData_start(object sender, EventArgs e)
		{
			// Runs the wipe only if btnWipeData_prepare created a controller and the user is still
			// registered.
			AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
			bool bRegistered = appDelegate.IsRegistered ();
			if (bRegistered&&(seController!=null)) {
				seController.SEControl_WipeData (this, EventArgs.Empty);
			}
		}


		/// <summary>
		/// when click stop of se view , the method is run
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		/// 
		public void btnWipeData_stop(object sender, EventArgs e)
		{
				// Calls the controller directly, so btnWipeData_prepare must have run first.
				seController.ForceClose ();
		}

		public int getDeviceLimit()
		{
            
			// Returns 0 when the transfer may go on and 1 when the limit blocks it. The check uses
			// the source device's IMEI.
			int transferLimitTimes = 0;//the limit of times

			transferLimitTimes = transUI.TransferLimitTimes();
			//检查是否已经连接则不提示
			//如果已经连接过此设备，则再次连接不提示注册限制数
			string devInfo = LimitCommonUtil.GetDeviceInfosFromRegedit ();//已经传输过的绿色设备
			// A substring match against the stored record counts as already transferred, so no
			// limit applies.
			if (!string.IsNullOrEmpty (devInfo) &&
				devInfo.Contains (sourceDeviceControl.Device.DeviceInfo.IMEI)) {
				return 0;
			} else if (!string.IsNullOrEmpty (devInfo)) {
				string[] devItems = devInfo.Split (new char[]{ '|' }, StringSplitOptions.RemoveEmptyEntries);
			
				// For example, with a limit of 3 and "A:1|B:2|C:1|" stored, a fourth IMEI gives 3
				// >= 3. The alert shows, a non-zero answer opens the product page, and 1 is
				// returned.
				if (devItems.Length >= transferLimitTimes) {
					
                    NSAlert devLimitInfo = transUI.CommonAlertWithString(TransferAlertID.DeviceLimitCount, transferLimitTimes.ToString());
						if (devLimitInfo.RunModal() != 0)
                            TransferUtils.OpenProductURL("DeviceLimitCountURL");
					return 1;
				} else {
					return 0;
				}
			} else {
				return 0;
			}
		
		}

		public void btnCopy_Click(object sender, EventArgs e)
		{
			//当前的备份路径是否有写权限，没有，提示错误
			if (currentMode == TransMode.RestoreMode) {
				// In RestoreMode, if the last backup directory is set but not writable, the click
				// does nothing.
				string zalrelinConfigBackupFile = ZalrelinConfig.AppConfig.Backup.LastestDiretory;
				if (!string.IsNullOrEmpty (zalrelinConfigBackupFile) && !TransferUtils.CheckDiretoryCanWrite (zalrelinConfigBackupFile)) {
					return;
				}
			}
			// Usage is counted before any licence or trial check, so attempts that stop later are
			// still recorded.
			CBSDataCollectTransInfo ();
			bool bRegistered = true;
			bool bFreeTrial = true;
			bool isTransfer = false;
			int trialTypeCopyOfContacts = int.MaxValue;
			
			AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
			appDelegate.SetRegisterPlace (FunctionOrderFrontPlace.TransferData);//set to be transfer
			appDelegate.SetBuyPlace (FunctionOrderFrontPlace.TransferData);
			
			bRegistered = appDelegate.IsRegistered ();
			// Transfers into a backup file are always allowed without registration.
			bFreeTrial = (destDeviceControl.Device.ConnectionMode == DeviceConnectionMode.Backup);
	
			// An unregistered transfer to a real phone first shows the trial-limit sheet with up
			// to five sample contacts. If the user registers while it is open, the contact limit
			// is lifted. Otherwise only result 1 allows a trial copy.
			if (!bRegistered && destDeviceControl.Device.ConnectionMode != DeviceConnectionMode.Backup) {
				NSArray trialContacts = GetTrialContacts (sourceDeviceControl.Device, sourceDeviceControl.CanCopyContacts);
				trialTypeCopyOfContacts = (int)trialContacts.Count;

				transUI.InitializeTrialLimit(trialContacts);
				trialWnd = transUI.TrialLimitWindow;
				trialWnd.WillClose += ModalWindowWillClose;
				TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
				int nTrialResult = TransferUIUtil.SharedInstance().ShowWindowSheetForrespond(trialWnd);
				bRegistered = appDelegate.IsRegistered();
				if (bRegistered)
				{
					trialTypeCopyOfContacts = int.MaxValue;
				}else{
					if (nTrialResult == 1 )
					{
						hasTryCopyInTrial = true;
						bFreeTrial = true;
					}
				}
				Console.WriteLine("Trial Limit is closed! + nRet is {0} , free trial is {1}, registered is {2} ",nTrialResult,bFreeTrial,bRegistered);
				trialWnd = null;
			}

			// Checked after the trial sheet, so an empty selection still lets the user see the
			// trial offer before nothing happens.
			if (!sourceDeviceControl.HaveCopy) {
				Console.WriteLine("source device does not have copy contents selected!");
				return;
			}

			// An unregistered user who declined the trial against a real phone has both flags
			// false and stops here.
			if (bRegistered || bFreeTrial) {
				if (currentMode != TransMode.RestoreMode) {
					int deviceLimitCount = 0;
					//获取已经设置好的，包括默认的 设置，
					deviceLimitCount = transUI.TransferLimitTimes();
					//评估如果可以修改设备限制 那么获取该设备，比如 小于15的 数值就属于 xx.ini 
					//不可以修改的通过device需要进行判断
					string availableEmail = LimitCommonUtil.GetBusinessEmailFromRegedit();
					string businessDevicesNum = ZalrelinConfigAppResource.AppConfigAppResource.System.BusinesslimitDeviceNum;
					if (!string.IsNullOrEmpty (availableEmail) &&
						!string.IsNullOrEmpty (businessDevicesNum)) {
						Console.WriteLine("get Business limited:{0} email:{1}", businessDevicesNum, availableEmail);
					}
					//正版注册模式：需要同【生意邮箱输入框注册码比较】成功后，才能获取设备数量。
					if (!string.IsNullOrEmpty(availableEmail) 
					    && availableEmail.Equals(appDelegate.RegEmmail())
					    && !string.IsNullOrEmpty (businessDevicesNum)) {
						deviceLimitCount = int.Parse(businessDevicesNum);
						Console.WriteLine("set Business limited:{0} email:{1} success", businessDevicesNum,availableEmail);
					}
					//检查是否已经连接则不提示
					//如果已经连接过此设备，则再次连接不提示注册限制数
					string devInfo = LimitCommonUtil.GetDeviceInfosFromRegedit();//已经传输过的绿色设备
					// Only destinations whose IMEI is not in the record count against the limit.
					// For example, with a limit of 5 and four devices recorded, this device is the
					// fifth: a reminder appears, and a non-zero answer opens the product page and
					// stops. With five or more recorded, the limit alert always stops the
					// transfer.
					if (!string.IsNullOrEmpty (devInfo) &&
						!devInfo.Contains (destDeviceControl.Device.DeviceInfo.IMEI)) {
						string[] devItems = devInfo.Split(new char[]{ '|' }, StringSplitOptions.RemoveEmptyEntries);
						if (devItems.Length == (deviceLimitCount - 1)) {
							Syromex.CBS.ProductClient.CommIncreaseDataCollect("ShowLimitedDevice", "ShowLimitedDevice");
							NSAlert devMessage = transUI.CommonAlertWithString(TransferAlertID.DeviceLimitCount_PreRemindMessage,
								deviceLimitCount.ToString());
							if (devMessage.RunModal() != 0) {
								Syromex.CBS.ProductClient.CommIncreaseDataCollect("ClickBusinessLicense", "ClickBusinessLicense");
								TransferUtils.OpenProductURL("DeviceLimitCountURL");
								return;
							}
						}
						if (devItems.Length >= deviceLimitCount) {
							NSAlert devLimitInfo = transUI.CommonAlertWithString(TransferAlertID.DeviceLimitCount,
								deviceLimitCount.ToString());
							if (devLimitInfo.RunModal() != 0) {
								Syromex.CBS.ProductClient.CommIncreaseDataCollect("ClickBusinessLicense", "ClickBusinessLicense");
								TransferUtils.OpenProductURL("DeviceLimitCountURL");
							}
							return;
						}
					}
				}
				int nConfirm = 1;
				// Confirmation is asked only when the destination will be cleared. Otherwise
				// nConfirm stays 1 and the transfer starts at once.
				if (bClearDestinationMobile) {
					nConfirm =ShowConfirmInfo();
				}
				if (nConfirm == 1) {
					// Removing before adding keeps one Device_Shutdowning subscription however
					// many times copy is clicked.
					destDeviceControl.Device.Shutdowning-= Device_Shutdowning;
					destDeviceControl.Device.Shutdowning+= Device_Shutdowning;
					if (transferCtl != null)
					{
						transferCtl = null;
					}

					transferCtl = new TransferController (destDeviceControl.Device, 
					                                      sourceDeviceControl.Device,
					                                      GetTransferParam (bFreeTrial), 
					                                      trialTypeCopyOfContacts,
					                                      transUI);
                    int nRet = transferCtl.StartTransfer ();
                    if (nRet == (int)ErrorCode.Error_None)
					{
						// After a successful phone-to-phone transfer between Android and iPhone
						// devices, the user is offered the wipe view. A result of 1 sends the
						// source to wipe mode at the end of this method and suppresses the
						// recommendation and register windows.
						if (sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android
							|| sourceDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone) {
							if (destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.Android
								|| destDeviceControl.Device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone) {
								NSAlert devMessage = transUI.CommonAlertWithString(TransferAlertID.DislayDetailInfo,"show se view");
								if (devMessage.RunModal() == 1)
								{
									isTransfer = true;
								}
							}
						}
						//detect if the transfer-task fails,then use the register window to popup
						ZALRELIN.Device.IMobileDevice sourceDevice = sourceDeviceControl.Device;
						ZALRELIN.Device.IMobileDevice destDevice = destDeviceControl.Device;

						if (destDevice != null) {
							// The destination's IMEI is recorded or its count raised, but only
							// when registered and not in RestoreMode.
							saveDeviceInfo (bRegistered);
						}
						if (sourceDevice != null && destDevice != null) {

							//equal switch-case , the implement way is differrent
							RecommendType rcType = RecommendType.None;
							
							#region show recommend window
							MobilePlatformID sourceOs = sourceDevice.DeviceInfo.OSPlatform;
							MobilePlatformID destOs = destDevice.DeviceInfo.OSPlatform;
							
							// The recommendation follows the destination's platform first and
							// falls back to the source's. For example, Windows Phone to iPhone
							// gives iOS, and Android to Windows Phone gives Android.
							if (destOs == MobilePlatformID.iPhone)
							{//if dest device is iPhone, then show iOS's recommend window.
								rcType = RecommendType.iOS;
							}else if(destOs == MobilePlatformID.Android)
							{
								rcType = RecommendType.Android;
							}else if(sourceOs == MobilePlatformID.iPhone)
							{
								rcType = RecommendType.iOS;
							}else if(sourceOs == MobilePlatformID.Android)
							{
								rcType = RecommendType.Android;
							}
							#endregion						

							//如果已经注册了，就直接显示推荐，
							if (bRegistered)
							{
								if(rcType != RecommendType.None && !isTransfer)
								{
									ShowRecommondWindow(rcType);
								}
							}
							else if (!isTransfer)
							{
								//跳转至注册页面
                                appDelegate.SetRegisterPlace(FunctionOrderFrontPlace.TransferResult);
                                appDelegate.SetBuyPlace(FunctionOrderFrontPlace.TransferResult);
                                appDelegate.Register.ShowRegisterSheet(transUI.ConnectWindow);	
							}

						}
					}

					// A backup-file destination is disconnected after every attempt. On failure
					// its file at Address is deleted, and if the source is gone the UI is reset on
					// the main thread.
					if (destDeviceControl.Device != null
						&& destDeviceControl.Device.ConnectionMode == DeviceConnectionMode.Backup) {

						string backupPath = destDeviceControl.Device.Address;
						destDeviceControl.Device.DisConnect ();
						if (nRet != (int)ErrorCode.Error_None)
						{
							File.Delete(backupPath);
							if (sourceDeviceControl.Device == null)
							{
								BeginInvokeOnMainThread(()=>{
									transUI.ChangeMobileState(MobileTrans.UI.MobileIdentifier.Dest,MobileTrans.UI.MobileState.RequiredConnect);
									transUI.ChangeMobileState(MobileTrans.UI.MobileIdentifier.Source,MobileTrans.UI.MobileState.UnKnown);
								});
							}
						}
					}
					if (isTransfer) {
						// The source is parked in SeDevice so AutoHostDevices puts it back into
						// the source slot once the window switches to wipe mode.
						sourceDeviceControl.SeDevice=sourceDeviceControl.Device;
						transUI.modeChanged(TransMode.WipeMode,UI.RestoreMode.RestoreModeNone);
					}
				}
			}
		}

		void Device_Shutdowning (object sender, DeviceShutdowningEventArgs e)
		{
			// Only reboots that were not cancelled are recorded, each device once, so the next
			// statistics load for it is forced.
			if ((e.Kind == DeviceShutdownKind.Reboot) && (e.Cancel == false) && (!rebootDevices.Contains (sender as IMobileDevice)))
			{
				rebootDevices.Add (sender as IMobileDevice);
			}
		}
	
		public void StopTransfer ()
		{
			// Cancelling asks first. The state is checked again after the alert because the
			// transfer can complete while it is open. With no working transfer, the transfer
			// window is simply closed.
			if (transferCtl != null && transferCtl.CurrentState == TransferWorkState.Working)
			{
				transUI.SetTranferState(TransferState.CancelingTask);
				NSAlert alert = transUI.CommonAlert(TransferAlertID.CancelTransferCommonAlert);
				int nRet = alert.RunModal();
				if (nRet == 1 && transferCtl.CurrentState != TransferWorkState.Completed)
				{
					transUI.SetTranferState(TransferState.TaskCanced);
					transferCtl.CancelTransfer();
					transferCtl = null;
				}
				else
				{
					transUI.SetTranferState(TransferState.CancelFailed);
				}
			}
			else
			{
				transUI.TransferWindow.Close();
			}
		}

		public void ShowTrialRegistWindow(NSWindow registWnd)
		{
			// Blocks until the register window stops its modal session. If the user registered,
			// closing the trial window ends its sheet through ModalWindowWillClose.
			NSApplication.SharedApplication.RunModalForWindow (registWnd);
			AppDelegate appDelegate = NSApplication.SharedApplication.Delegate as AppDelegate;
			if ((trialWnd != null) && appDelegate.IsRegistered ()) {
				trialWnd.Close ();
			}
		}
		
		private void ShowRecommondWindow(RecommendType rcType)
		{
			if (rcType == RecommendType.None)
				return;

			NSWindow reCommondWnd = null;

			if (rcType == RecommendType.Android) {
				reCommondWnd = transUI.AndroidRecommendationWindow;
			} else if (rcType == RecommendType.iOS) {
				reCommondWnd = transUI.iOSRecommendationWindow;
			}

			if ( reCommondWnd != null ){
				TransferUIUtil.SharedInstance().DocWindow = transUI.ConnectWindow;
				TransferUIUtil.SharedInstance().ShowWindowSelector(reCommondWnd);
			}
		}

		private void CBSDataCollect()
		{
			if (sourceDeviceControl.Device == null || destDeviceControl.Device == null) {
				return;
			}

			string defaultPath = ZalrelinConfig.AppConfig.Backup.DefaultDirectory;
			// Reads the first backup directory, so the list must not be empty. Nothing is counted
			// unless both paths are set.
			string lastestDir = ZalrelinConfig.AppConfig.Backup.BackupDirectories [0];
			if (string.IsNullOrEmpty (defaultPath) || string.IsNullOrEmpty (lastestDir)) {
				return ;
			}

			string keyStr = string.Empty;

			if (currentMode == TransMode.RestoreMode) {
				// The comparison ignores case, so paths differing only in letter case count as the
				// default place.
				if (defaultPath.Equals (lastestDir, StringComparison.InvariantCultureIgnoreCase)) {
					keyStr = "DefaultBackupPlace";
				} else {
					keyStr = "ChangeBackupPlace";
				}
				Syromex.CBS.ProductClient.CommIncreaseDataCollect ("BackupPlace", keyStr);

			}

			if (currentMode == TransMode.OneClickMode) {
				keyStr = string.Empty;
				bool ifContain = false;
				// A OneClick transfer is classed by whether any backup file name contains the
				// source's display name, then by whether any backup exists at all.
				foreach (BackupFileInfo item in BackupFileManager.GetFiles()) {
					if (!string.IsNullOrEmpty (sourceDeviceControl.Device.DeviceInfo.DisplayName)
					    && item.Name.Contains (sourceDeviceControl.Device.DeviceInfo.DisplayName)) {
						ifContain = true;
						break;
					}
				}

				if (ifContain) {
					keyStr = "SameSourcePhone";
				} else if (BackupFileManager.GetFiles ().Length > 0) {
					keyStr = "DifferentSourcePhone";
				} else {
					keyStr = "NoBackupOneClick";
				}
				if (!string.IsNullOrEmpty (keyStr)) {
					Syromex.CBS.ProductClient.CommIncreaseDataCollect ("BackupButOneClick", keyStr);
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="time"></param>
		/// <param name="target"></param>
		/// <param name="key">Key. key[0] is today, key[1] three days, key[2] ...... </param>
		public void CollectiTunesRestoreTime(DateTime time, string target, string[] key)
		{
			// Fewer than three keys means nothing is counted.
			if (key.Length < 3) {
				return;
			}

			string dataCollectKey = string.Empty;
			// Days is the whole-day part of the span. For example, 2 days and 5 hours gives 2,
			// which picks key[1]. A time in the future gives a negative count and picks key[0].
			int days = (DateTime.Now - time).Days;
			if (days < 1) {
				dataCollectKey = key [0];
			} else if (days >= 1 && days < 3) {
				dataCollectKey = key [1];
			} else {
				dataCollectKey = key [2];
			}

			if (!string.IsNullOrEmpty (dataCollectKey)) {
				Syromex.CBS.ProductClient.CommIncreaseDataCollect (target, dataCollectKey);
			}
		}

		private void CBSDataCollectBackupInfo(IMobileDevice device, bool isBackup)
		{
			string indexKey = string.Empty;
			string keyStr = string.Empty;

			// Platforms other than Android and iPhone leave keyStr empty, so nothing is sent.
			if (isBackup) {
				indexKey = "Backup_OS";
				if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android) {
					keyStr = "Android_Backup";
				} else if (device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone) {
					keyStr = "iOS_Backup";
				}
			} else {
				indexKey = "Restore_OS";
				if (device.DeviceInfo.OSPlatform == MobilePlatformID.Android) {
					keyStr = "Android_Restore";
				} else if (device.DeviceInfo.OSPlatform == MobilePlatformID.iPhone) {
					keyStr = "iOS_Restore";
				}
			}

			if (!string.IsNullOrEmpty (indexKey) && !string.IsNullOrEmpty (keyStr)) {
				Syromex.CBS.ProductClient.CommIncreaseDataCollect (indexKey, keyStr);
			}
		}

		private void CBSDataCollectTransInfo()
		{
			//记录传输源设备到目的设备
			IMobileDevice sourceDevice = sourceDeviceControl.Device;
			IMobileDevice destDevice = destDeviceControl.Device;


			if (sourceDevice != null && destDevice != null) {
				string srcOS = sourceDevice.DeviceInfo.OSPlatform.ToString ();
				string dstOS = destDevice.DeviceInfo.OSPlatform.ToString ();
				Syromex.CBS.ProductClient.CommIncreaseDataCollect ("TransOS", 
				                                                       string.Format ("\t\t\t\t{0}_{1}", srcOS, dstOS)
				                                                       );

				string srcFamily = sourceDevice.DeviceInfo.DisplayName;
				string dstFamily = destDevice.DeviceInfo.DisplayName;
				string outStr = string.Format ("\t\t\t\t{0}_{1}_{2}", srcFamily, dstFamily, (bClearDestinationMobile == true) ? "Clear" : "UnClear");
				Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect ("ClearPhone", outStr);

				sourceDeviceControl.CBSDataCollectTransInfo (currentMode);
				CBSDataCollect ();

				//记录备份还原数据
				if (destDevice.ConnectionMode == DeviceConnectionMode.Backup) {
					CBSDataCollectBackupInfo (sourceDevice, true);
				}
				if (sourceDevice.ConnectionMode == DeviceConnectionMode.WsEncryptedItdf) {
					CBSDataCollectBackupInfo (destDevice, false);
					StringBuilder str = new StringBuilder (sourceDevice.DeviceInfo.OSPlatform.ToString ());
					str.AppendFormat ("_{0}", destDevice.DeviceInfo.OSPlatform.ToString ());
					Syromex.CBS.ProductClient.AutoCreatedIncreaseDataCollect ("BackupOS_RestoreOS", str.ToString ());

					string keyStr = string.Empty;
					if (restoreControl == null) {
						return;
					}
					//记录还原时的文件类型
					switch (restoreControl.FileType) {
					case BackupFileType.BlackBerry:
						keyStr = "Restore_BlackberryFile";
						break;
					case BackupFileType.SyroMex:
						keyStr = "Restore_MobileTransFile";
						break;
					case BackupFileType.iTunesBackup:
						keyStr = "Restore_iTunesFile";
						break;
					case BackupFileType.iTunesMusic:
						keyStr = "Restore_iTunesMusic";
						break;
					}
					if (!string.IsNullOrEmpty (keyStr)) {
						Syromex.CBS.ProductClient.CommIncreaseDataCollect ("RestoreFileSource", keyStr);
					}

					//如果是数据还原iTunes备份的时候记录还原的时间间隔，如果是数据还原iTunes媒体的时候记录时间间隔。
					if (restoreControl.FileType == BackupFileType.iTunesBackup) {
						if (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime != new DateTime (1971, 1, 1)) {
							CollectiTunesRestoreTime (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime, 
							                          "iTunesMusicHowLongiTunesFile",
							                          new string[] {
								"MusicRestoreFileSameDay","MusicRestoreFile3Day","MusicRestoreFileAfter3Day"
							});

						}
						//data for last time!
						ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime = System.DateTime.Now;

					} else if (restoreControl.FileType == BackupFileType.iTunesMusic) {
						if (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime != new DateTime (1971, 1, 1)) {
							CollectiTunesRestoreTime (ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesTime,
							                          "iTunesFileHowLongiTunesMusic",
							                          new string[] {
								"FileRestoreMusicSameDay","FileRestoreMusic3Day","FileRestoreMusicAfter3Day"
							});
						}
						//for last time
						ZalrelinConfig.AppConfig.RestoreTime.RestoreiTunesMusicTime = System.DateTime.Now;
					}
				}
			}
		}

		private NSArray GetTrialContacts(IMobileDevice device, bool CanCopy)
		{
			// With no contact manager the result is empty. Contacts are loaded synchronously when
			// not yet synced, which blocks the caller.
			NSMutableArray array = new NSMutableArray();
			if (device.ContactManager == null)
				return array;

			if (device.ContactManager.SyncState != SyncState.Completed)
			{
				IAsyncTask task = device.ContactManager.Load(null,null);
				task.WaitDone();
			}

			// Up to five contacts are listed when contacts can be copied, and none otherwise. Each
			// entry uses the full name, then the first phone number, then the first email.
			int maxcunt = CanCopy ? 5 : 0;
		
			int count =  (device.ContactManager.Contacts.Count < maxcunt) ? device.ContactManager.Contacts.Count : maxcunt;

			for (int i = 0; i < count; i++)
			{
				IContact contact = device.ContactManager.Contacts[i];
			
				string value = contact.FullName;
				if (String.IsNullOrEmpty (value)) {
					if (contact.PhoneNumbers.Count > 0) {
						value = contact.PhoneNumbers [0].Value;
					} else if (contact.Emails.Count > 0) {
						value = contact.Emails [0].Value;
					}
				}
				array.Add (new NSString (value));
			}
			
			return array;
		}

		private NSArray GetSelectedContent()
		{
			// Passing false keeps the clean flag from affecting this list. Each entry is the
			// selected TransferContent value written as a number.
			TransferParam param = GetTransferParam(false);
			NSMutableArray array = new NSMutableArray();
			if(param.AppNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.App)));
			}
			if(param.CallLogNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.Call)));
			}
			if(param.ContactNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.Contact)));
			}
			if(param.MusicNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.Music)));
			}
			if(param.PhotoNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.Photo)));
			}
			if(param.SMSNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.SMS)));
			}
			if(param.VideoNeedTransfer)
			{
				array.Add(new NSString(string.Format("{0}",(int)TransferContent.Video)));
			}

			return array;
		}

		public void lbMorethanTwoPhone_DoubleClick(object sender, EventArgs e)
		{
			// The destination slot is passed as sender, so that control performs the switch.
			OnSwitchDeviceClick (destDeviceControl, e);
		}

		void OnSwitchDeviceClick(object sender, EventArgs e)
		{
			// Switching only makes sense with more than two devices connected. The sender must be
			// a ConnectController, which picks a device other than the two in the slots.
			int nConnectedMobileCount = DeviceManager.Devices.Count;
			if (nConnectedMobileCount > 2)
			{
				ConnectController controller = (sender as ConnectController);
				controller.SwitchToAnotherDevice(sourceDeviceControl.Device, destDeviceControl.Device);
			}
		}
		
		private  void miRefreshContent_Click(object sender, EventArgs e)
		{
			LoadStatisticsInfo (true);
		}
		
		/// <summary>
		/// Reboots each connected iPhone whose interface state is unknown, as the window asks when
		/// such a phone cannot be read.
		/// </summary>
		public void RebootiOSDevice ()
		{
			foreach (IMobileDevice device in DeviceManager.Devices.ToArray ()) {
				if (isUnknownIOSDevice (device)) {
					device.Reboot ();
				}
			}
		}

		bool isUnknownIOSDevice (IMobileDevice iDevice)
		{
			// True only for an iPhone whose expected interface state is unknown.
			if ((iDevice.DeviceInfo.OSPlatform == MobilePlatformID.iPhone)
				&& iDevice.DeviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.Unknown) {
				return true;
			}
			return false;
		}


#region Implement event of NSWindow
		/// <summary>
		/// Notifies the delegate that the specified window has finished closing a sheet.
		/// </summary>
		/// <param name='notification'>
		/// A <see cref="NSNotification"/> object of type 'NSWindowDidEndSheetNotification'. This is sent after the delegate has dismissed the sheet. The receiver of this notification is the window that contained the sheet.
		/// </param>
		public override void DidEndSheet (NSNotification notification)
		{
			// Only logs when the transfer window's sheet ends.
			NSWindow wnd = notification.Object as NSWindow;
			if(wnd == transUI.TransferWindow){
				Console.WriteLine ("transUI.TransferWindow DidEndSheet...");
			}
		}
#endregion

		#region "Implement window will close event"
		public void ModalWindowWillClose(object sender, EventArgs e)
		{
			// The sender is expected to be the close notification, whose Object is the closing
			// window.
			NSNotification notification = sender as NSNotification;
			NSWindow wnd = notification.Object as NSWindow;

			// The trial sheet ends with the window's status code. The listed tip and
			// recommendation sheets end without one, and closing the main connect window quits the
			// application.
			if(wnd == trialWnd) {
					NSApplication.SharedApplication.EndSheet(wnd,transUI.TrialLimitWindowStatusCode ());
			}else if ((wnd == transUI.AndroidAuthorizeTipWindow)
                        || (wnd == transUI.AndroidRecommendationWindow)
                        || (wnd == transUI.iOSRecommendationWindow)
                        || (wnd == transUI.USBDebugTipWindow)
						|| (wnd == transUI.AndroidReconnectTipWindow))
			{	
				NSApplication.SharedApplication.EndSheet(wnd);
			}else if(wnd == transUI.ConnectWindow){
				NSApplication.SharedApplication.Terminate(this);
			}
		}
		#endregion
	}
}
