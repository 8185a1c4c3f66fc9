using System;
using System.Text;
using MonoMac.Foundation;
using MobileTrans.UI;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.WinPhone;
using ZALRELIN.DeviceManagement;

namespace MobileTrans
{
	/// <summary>
	/// The window's callbacks: each selector the window sends goes to the MainController method
	/// written for it. The window also offers a source the program does not restore from (iCloud)
	/// and decryption of encrypted backups, which the program refuses (RestoreControl rejects an
	/// encrypted backup): those are answered as failed.
	/// </summary>
	public class MainTransfaceDelegate : TransfaceDelegate
	{
		readonly AppDelegate app;
		readonly MainController main;
		readonly Transface transUI;

		public MainTransfaceDelegate (AppDelegate app, MainController main, Transface transUI)
		{
			this.app = app;
			this.main = main;
			this.transUI = transUI;
		}

		static DeviceTypes DeviceTypeOf (MobileIdentifier nMobileID)
		{
			return nMobileID == MobileIdentifier.Source ? DeviceTypes.Source : DeviceTypes.Destination;
		}

		public override void EnterTransferPage (TransMode modeType, RestoreMode restoreType)
		{
			main.setRestoreMode (restoreType);
			main.ChangeWorkMode (modeType);
		}

		public override void ExitTranferPage ()
		{
			main.ExitTranferPage ();
		}

		public override NSArray GetDevices ()
		{
			return main.getOtherDevice ();
		}

		public override void ChangeConnectDevice (NSDictionary deviceInfo, MobileIdentifier nMobileID)
		{
			main.DeviceSelectChanged (deviceInfo, nMobileID);
		}

		public override MobileSystemType GetDeviceType (MobileIdentifier nMobileID)
		{
			return main.GetDeviceType (nMobileID);
		}

		public override void RetryConnectDevice (MobileIdentifier nMobileID)
		{
			main.ReConnectDevice (DeviceTypeOf (nMobileID));
		}

		public override void StopConnectDevice (MobileIdentifier nMobileID)
		{
			main.CancelConnectDevice (DeviceTypeOf (nMobileID));
		}

		public override void SwapSourceAndDestination ()
		{
			main.btnExchange_Click (this, EventArgs.Empty);
		}

		public override void RandomReplaceMobile ()
		{
			main.lbMorethanTwoPhone_DoubleClick (this, EventArgs.Empty);
		}

		public override void ForceReloadDevice ()
		{
			main.ForceReloadDevice ();
		}

		public override void SetContentTransfering (TransferContent nContent, bool bTransfer)
		{
			main.SetTransContentEnabled (nContent, bTransfer);
		}

		public override void setClearDestination (bool bClear)
		{
			main.SetClearDestination (bClear);
		}

		public override void StartTransfer ()
		{
			main.btnCopy_Click (this, EventArgs.Empty);
		}

		/// <summary>Cancels a running transfer after asking, or closes the finished one's window.</summary>
		public override void CancelTransfer ()
		{
			main.StopTransfer ();
		}

		public override void EndTransfer ()
		{
			main.StopTransfer ();
		}

		public override void RebootiOSdevice ()
		{
			main.RebootiOSDevice ();
		}

		/// <summary>The USB debugging tip's "show again": the tip opens again on the connect window.</summary>
		public override void ClickShowAgainButton ()
		{
			TransferUIUtil.SharedInstance ().DocWindow = transUI.ConnectWindow;
			TransferUIUtil.SharedInstance ().ShowModalWindow (transUI.USBDebugTipWindow);
		}

		public override void ReadSupportedList ()
		{
			TransferUtils.OpenProductURL ("SupportedListURL");
		}

		/// <summary>The connected phones, one "manufacturer model (OS version)" a line, for the feedback form.</summary>
		public override NSString currentDeviceInfo ()
		{
			StringBuilder info = new StringBuilder ();
			foreach (IMobileDevice device in DeviceManager.Devices.ToArray ())
				info.AppendFormat ("{0} {1} ({2})\n", device.DeviceInfo.Manufacturer, device.DeviceInfo.Model, device.DeviceInfo.OSVersion);
			return new NSString (info.ToString ());
		}

		public override void ChangeRestoreMode (RestoreMode restoreType)
		{
			main.ChangeRestoreMode (restoreType);
		}

		public override void ChangeSelectRestore (NSDictionary restoreInfo)
		{
			main.ChangeSelectRestore (restoreInfo);
		}

		public override void DeleteBackupFile (NSDictionary deleteFile)
		{
			main.DeleteBackupFile (deleteFile);
		}

		public override void ChangeiTunesMusicSelects (NSArray selects)
		{
			main.ChangeiTunesMusicSelects (selects);
		}

		public override void AddBlackBerryBackupSearchPath (NSString searchPath)
		{
			main.AddBlackBerryBackupSearchPath (searchPath);
		}

		public override NSString getBackupDirPath ()
		{
			return new NSString (ZalrelinConfig.AppConfig.Backup.LastestDiretory);
		}

		public override void prepareSEWipeData (int nTaskID)
		{
			main.btnWipeData_prepare (this, EventArgs.Empty, nTaskID);
		}

		public override void startSEWipeData ()
		{
			main.btnWipeData_start (this, EventArgs.Empty);
		}

		public override void stopSEWipeData ()
		{
			main.btnWipeData_stop (this, EventArgs.Empty);
		}

		public override int IsRegistered ()
		{
			return app.IsRegistered () ? 1 : 0;
		}

		public override void ShowRegisteSheet ()
		{
			app.Register.ShowRegisterSheet (transUI.ConnectWindow);
		}

		/// <summary>The trial sheet's register button: the register window, after which a registered user's trial sheet closes.</summary>
		public override void TrialRegist ()
		{
			main.ShowTrialRegistWindow (app.Register.RegWnd);
		}

		public override int getIsDeviceLimit ()
		{
			return main.getDeviceLimit ();
		}

		/// <summary>How many destination phones the device-limit record holds.</summary>
		public override int limitCount ()
		{
			return LimitCommonUtil.GetDeviceInfosFromRegedit ().Split (new char [] { '|' }, StringSplitOptions.RemoveEmptyEntries).Length;
		}

		/// <summary>The IMEIs of the destination phones in the device-limit record.</summary>
		public override NSArray usedDevieInfo ()
		{
			NSMutableArray devices = new NSMutableArray ();
			foreach (string item in LimitCommonUtil.GetDeviceInfosFromRegedit ().Split (new char [] { '|' }, StringSplitOptions.RemoveEmptyEntries))
				devices.Add (new NSString (item.Split (':') [0]));
			return devices;
		}

		public override NSString usedEmail ()
		{
			return new NSString (LimitCommonUtil.GetBusinessEmailFromRegedit ());
		}

		/// <summary>The device-limit record is the licence's: the window cannot clear it.</summary>
		public override void cleanLimitDevices ()
		{
			Console.WriteLine ("cleanLimitDevices: the device-limit record stays");
		}

		/// <summary>Encrypted backups are refused (see RestoreControl), so none is decrypted.</summary>
		public override void decryptBackupFile (NSDictionary backupfileinfo)
		{
			transUI.decryptBackupFileResult (false);
		}

		public override void SendBlackBerry10KeyWithAccount (string account, string Password, string orSecrectKey)
		{
			transUI.BB10PasswordValidOrBackupDecryptFinished (1, false, string.Empty);
		}

		public override void CancelBB10BackupDecrypt ()
		{
			Console.WriteLine ("cancelBB10BackupDecrypt: no decryption runs");
		}

		public override void ICloudLogin (NSString AppleID, NSString password)
		{
			transUI.iCloudLoginResult (LogoinAuthResult.LogoinAuth_Error);
		}

		public override void iCloudSignOut ()
		{
			Console.WriteLine ("iCloudSignOut: not signed in");
		}

		public override void ParseiCloudBackupInfo ()
		{
			transUI.ParseiCloudBackupInfoResult (ParseBackupInfoResult.ParseBackupInfo_NoBackup, new NSArray ());
		}

		public override NSArray perDownloadedICloudBackupInfos ()
		{
			return new NSArray ();
		}

		public override bool checkLocaliCloudPackage ()
		{
			return false;
		}

		public override void selectiCloudBackup (NSDictionary backupfileinfo)
		{
			transUI.iCloudDownloadResult (DownloadBackupResult.DownloadBackup_Fail);
		}

		public override void iCloudBackupDownload (NSDictionary backupfileinfo)
		{
			transUI.iCloudDownloadResult (DownloadBackupResult.DownloadBackup_Fail);
		}

		public override void canceliCloudDownload (NSDictionary backupfileinfo)
		{
			transUI.iCloudDownloadResult (DownloadBackupResult.DownloadBackup_Abort);
		}

		public override void deleteiCloudBackup (NSDictionary backupfileinfo)
		{
			transUI.ParseiCloudBackupInfoResult (ParseBackupInfoResult.ParseBackupInfo_NoBackup, new NSArray ());
		}

		/// <summary>The account the window signed in to (its token) becomes the restore source; none without a token.</summary>
		public override void ChangeoneDriveBackup (NSString strToken)
		{
			main.ChangeOneDriveBackup (new WinphoneManager ().CreatDeviceByToken (strToken));
		}
	}
}
