/*
 * Copies user-installed apps from the source device to the destination device as one group of
 * transfer items. Init lists the source's non-system apps, leaving out the package named in
 * MobileGoPackageName, and PrepareTransfer adds up the size of the matching apps already on the
 * destination. Transfer can first delete those destination apps. It then reads each app package
 * into the cache folder and installs it on the destination. Each install result reaches
 * SafeOnInstallComplete on the main thread, which sets the item's step and the reInstall and
 * cancelAllTask flags that the install loop reads.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using MobileTrans.UI;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using MonoMac.AppKit;

namespace MobileTrans
{
	public class TransferAppListItem : TransferMediaListItem
	{
		/// <summary>
		/// Total size of the destination's non-system apps, not counting the excluded package;
		/// filled by PrepareTransfer and reported as DestTotalSize.
		/// </summary>
		private long destReleasSpace;
		/// <summary>
		/// Package left out of listing, sizing and cleaning, matched ignoring case; Init replaces
		/// the default with the source DaemonManager's package name when there is one.
		/// </summary>
		private string MobileGoPackageName = "com.syromex.mobilego";
		/// <summary>
		/// Set by SafeOnInstallComplete when the user agrees to retry after an invalid-URI failure;
		/// the install loop clears it and calls Install again.
		/// </summary>
		private bool reInstall;
		/// <summary>
		/// Once set by a declined retry prompt, it is never cleared, so every remaining app in this
		/// group is marked Cancelled instead of being transferred.
		/// </summary>
		private bool cancelAllTask;

		public TransferAppListItem (int initialID, IMobileDevice srcDevice, IMobileDevice dstDevice, IRootTransferTask rootTask)
			: base (initialID, srcDevice, dstDevice, rootTask)
		{
			this.listType = TransferContent.APP;
		}

		public override long DestTotalSize {
			get {
				return destReleasSpace;
			}
		}

		protected override void Init ()
		{
			GroupName = "Apps";
			int itemCount = 0;
			// Sub-item IDs follow the group ID, so groupID 100 gives 101, 102 and so on.
			int itemID = groupID + 1;
			if (sourceDevice.DaemonManager != null) {
				MobileGoPackageName = sourceDevice.DaemonManager.PackageName;
			}
			if (sourceDevice.AppManager != null) {
				foreach (IDeviceAppItem appItem in sourceDevice.AppManager.Applications) {
					if (!appItem.IsSystem && !String.Equals (appItem.PackageName, MobileGoPackageName, StringComparison.CurrentCultureIgnoreCase)) {
						TransferItem subItem = new TransferItem (itemID, appItem.DisplayName, groupID, appItem);
						needSpace += appItem.Size;
						SubItems.Add (subItem);
						itemCount++;
						itemID++;
					}
				}
			}
			// Counts only the apps that were included, not every app on the source.
			TotalCount = itemCount;
		}

		int ShowAllowUnMarketMessageBox() 
		{
			int nRet = 0;	
			InvokeOnMainThread (
				delegate {
					NSAlert alert = rootTask.TransferUI.CommonAlert (TransferAlertID.ALLOW_UNMARKET);
					nRet = alert.RunModal ();
				});					
			return nRet;
		}
		/// <summary>
		/// SafeOnInstallComplete treats a result of 1 as consent to retry the install.
		/// </summary>
		int ShowAllowInstallMessageBox(string appName) 
		{
			int nRet = 0;			
			InvokeOnMainThread (
				delegate {
					NSAlert alert = rootTask.TransferUI.CommonAlertWithString (TransferAlertID.ALLOW_INSTALL, 
					appName);
					nRet = alert.RunModal ();
				});			
			return nRet;
		}

		public override void PrepareTransfer ()
		{
			// Reset so that calling PrepareTransfer again does not add to an earlier total.
			destReleasSpace = 0;
			// Blocks until the destination's app list has loaded, so the sizes summed below are
			// current.
			if (destDevice.AppManager.Applications.SyncState != SyncState.Synced) {
				PhoneTransferTrace.Log ("[PT]  destDevice.Applications.Load");
				curTask = destDevice.AppManager.Applications.Load (null, null);
				curTask.WaitDone ();
				curTask = null;
			}
			IAppItemList appList = destDevice.AppManager.Applications;
			for (int i = appList.Count - 1; i >= 0; i--) {
				IDeviceAppItem appItem = appList [i];
				if (!appItem.IsSystem && !String.Equals (appItem.PackageName, MobileGoPackageName, StringComparison.CurrentCultureIgnoreCase)) {
					destReleasSpace += appItem.Size;
				}
			}
		}

		public override bool Transfer ()
		{
			StepState = StepStates.Loading;
			if (destDevice.AppManager.Applications.SyncState != SyncState.Synced) {
				PhoneTransferTrace.Log ("[PT]  destDevice.Applications.Load");
				curTask = destDevice.AppManager.Applications.Load (null, null);
				curTask.WaitDone ();
				curTask = null;
			}
			// Deletes the matching destination apps from the last index backwards, saving and
			// waiting on each one; cancellation stops the deletions partway.
			if (rootTask.CleanBeforeTransfer) {
				IAppItemList appList = destDevice.AppManager.Applications;
				for (int i = appList.Count - 1; i >= 0; i--) {
					if (rootTask.IsCanceled) {
						break;
					}
					IDeviceAppItem appItem = appList [i];
					if (!appItem.IsSystem && !String.Equals (appItem.PackageName, MobileGoPackageName, StringComparison.CurrentCultureIgnoreCase)) {
						appItem.Delete ();
						curTask = appItem.Save (null, null);
						curTask.WaitDone ();
						curTask = null;
					}
				}
			}
			StepState = StepStates.Loaded;
			string cachePath = rootTask.TransferCachePath;
			StepState = StepStates.Start;
			foreach (TransferItem item in SubItems) {
				// Cancellation returns false at once and skips the batch save below.
				if (rootTask.IsCanceled) {
					return false;
				}
				curItem = item;
				if (!cancelAllTask) { // 一旦取消安装，终止后续所有任务
					curItem.Step = DetialStepStates.Start;
					// Each app counts as two steps: reading the package into the cache, then
					// installing it.
					stepCount = 2;
					currentStep = 0;
					// When either device has gone offline, the item fails and the loop goes on to
					// the next item.
					if (this.rootTask != null && !this.rootTask.IsDevicesOnline) {
						PhoneTransferTrace.Log (string.Format ("sourceDevice or destDevice is removed..."));
						curItem.Step = DetialStepStates.Failed;
						continue;
					}
					IDeviceAppItem sourceItem = (IDeviceAppItem)curItem.TransferObject;
					string fileName = Path.GetFileName (sourceItem.Path);
					string cacheFile = TransferUtils.GetCacheFile (cachePath, fileName);
					// Copies the package to a cache file named after the file name in the source
					// app's path.
					curTask = sourceItem.Read (cacheFile, null, null);
					curTask.ProgressChanged += OnMediaProgress; ;
					if (curTask.WaitDone ()) {
						currentStep++;
						curTask = null;

						IDeviceAppItem destAppItem;
						// Install returns the new destination item and hands back its task through
						// curTask; the loop runs only while both are non-null. A successful wait
						// ends the loop. A failed wait rolls back the item, and if the completion
						// handler set reInstall, Install is called again.
						while ((destAppItem = destDevice.AppManager.Applications.Install (cacheFile, AppInstallMedia.Internal, true, OnAppInstallComplete, null, ref curTask)) != null &&
							curTask != null) { // <--- Android 安装安装的方法添加 onProgress 时调用会崩溃，改为事件处理进度 
							curTask.ProgressChanged += OnMediaProgress;
							if (curTask.WaitDone ()) {
								curTask = null;
							} else {
								destAppItem.RejectChanges ();
								curTask = null;
								if (reInstall) {
									reInstall = false;
									continue; // <--- Android may need transfer again
								}
							}
							break;
						}
						// Counted even when the install failed, because the item's result is
						// recorded by the completion handler.
						currentStep++;
					} else {
						curItem.Step = DetialStepStates.Failed;
					}
					curTask = null;
				} else {
					curItem.Step = DetialStepStates.Cancelled;
				}
				// Progress moves on by one for every item, whether it finished, failed or was
				// cancelled.
				ShowProgressStep (1, true);
			}
			// True only when the list supports SaveAll but not WriteItem; one batch save then
			// commits all installs, and Finish is set only if that save succeeds.
			if ((this.destDevice.AppManager.Applications.SupportSyncMethods & (MobileSyncMethods.SaveAll | MobileSyncMethods.WriteItem)) == MobileSyncMethods.SaveAll) {
				curTask = this.destDevice.AppManager.Applications.Save (new SyncCompletedHandler (OnBatchSave), null);
				if (curTask != null && curTask.WaitDone ()) {
					StepState = StepStates.Finish;
				}
				curTask = null;
			} else {
				StepState = StepStates.Finish;
			}
			return true;
		}

		void OnAppInstallComplete (object sender, SyncCompletedEventArgs e)
		{
			// The handler can show a modal alert and changes the current item, so it runs on the
			// main thread.
			InvokeOnMainThread (
				delegate {
					SafeOnInstallComplete (sender, e); 
				});
		}

		void SafeOnInstallComplete (object sender, SyncCompletedEventArgs e)
		{
			// Any result other than these three leaves the item's step unchanged.
			switch (e.Result) {
			case SyncResult.Success:
				curItem.Step = DetialStepStates.Finish;
				break;
			case SyncResult.UserCanceled:
				curItem.Step = DetialStepStates.Cancelled;
				break;
			case SyncResult.Failed:
				// An error occurred during installation
				if (this.destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android && e.ErrorCode == (int)AndroidAppInstallErrorCode.INSTALL_FAILED_INVALID_URI) {
					string appName = string.Empty;
					if (curItem != null) {
						appName = curItem.Title;
					}
					reInstall = (ShowAllowInstallMessageBox (appName) == 1);
					cancelAllTask = !reInstall;
				} else {
					reInstall = false;
				}
				// When a retry was chosen, the item is not marked failed, so the next install
				// attempt can still finish it.
				if (!reInstall) {
					curItem.Step = DetialStepStates.Failed;
					curItem.FailToolTip = AndroidAppInstallFailDetail (e.ErrorCode, e.ErrorText);
				}
				break;
			}
		}

		/// <summary>
		/// Maps an Android install error code to a message key, for example
		/// INSTALL_FAILED_OLDER_SDK gives "Failed_Older_Sdk"; codes not listed fall back to the
		/// device's errorText.
		/// </summary>
		public static string AndroidAppInstallFailDetail (int errorCode, string errorText)
		{
			string msg = string.Empty;
			switch ((AndroidAppInstallErrorCode)errorCode) {
			case AndroidAppInstallErrorCode.INSTALL_FAILED_INSUFFICIENT_STORAGE:
				msg = "Failed_No_Space";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_MISSING_FEATURE:
				msg = "Failed_Miss_Component";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_CONTAINER_ERROR:
				msg = "Failed_Container_Error";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_OLDER_SDK:
				msg = "Failed_Older_Sdk";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_SHARED_USER_INCOMPATIBLE:
				msg = "Failed_Shared_User_Incompatible";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_UPDATE_INCOMPATIBLE:
				msg = "Failed_Update_Incompatible";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_DEXOPT:
				msg = "Failed_Dexopt";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_ALREADY_EXISTS:
				msg = "Failed_Already_Exists";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_CONFLICTING_PROVIDER:
				msg = "Failed_Conflicting_Provider";
				break;
			case AndroidAppInstallErrorCode.INSTALL_PARSE_FAILED_INCONSISTENT_CERTIFICATES:
				msg = "Failed_Inconsistent_Certificates";
				break;
			case AndroidAppInstallErrorCode.INSTALL_PARSE_FAILED_MANIFEST_MALFORMED:
				msg = "Failed_Manifest_Malformed";
				break;
			case AndroidAppInstallErrorCode.INSTALL_PARSE_FAILED_UNEXPECTED_EXCEPTION:
				msg = "Failed_Unexpected_Exception";
				break;
			case AndroidAppInstallErrorCode.INSTALL_PARSE_FAILED_NO_CERTIFICATES:
				msg = "Failed_No_Certificates";
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_INVALID_APK:
				msg = "install_failed_invalid_apk";				
				break;
			case AndroidAppInstallErrorCode.INSTALL_FAILED_MEDIA_UNAVAILABLE:
				msg = "install_failed_media_unavailable";				
				break;
			default:
				msg = errorText;
				break;
			}
			return msg;
		}
	}
}
