using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using System.CodeDom.Compiler;
using System.ComponentModel;
using MonoMac.AppKit;
using System;
using Messaging = Transface_Main.Messaging;


namespace MobileTrans.UI
{
	/// <summary>
	/// Objective-C protocol model that the engine calls into for every interface action. Each
	/// export must be overridden in a subclass, because every base body throws. The registered name
	/// must match the selector owner the native side expects.
	/// </summary>
	[Register ("TransfaceDelegate", true)]
	[Model]
	public class TransfaceDelegate : NSObject
	{
		#region Constructors

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransfaceDelegate () : base(NSObjectFlag.Empty)
		{
			// Types from the binding assembly send selectors straight to the object. Subclasses
			// from other assemblies must go through the superclass so that their own overrides are
			// not re-entered during init.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// The handle returned by init replaces the placeholder. Skipping this leaves the
				// object with no native counterpart.
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public TransfaceDelegate (NSCoder coder) : base(NSObjectFlag.Empty)
		{
			// The type cannot be restored from an archive. Any nib or coder path that tries it
			// fails here instead of producing a half-built object.
			throw new System.InvalidOperationException ("Type does not conform to NSCoding");
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDelegate (NSObjectFlag t) : base(t)
		{
			// The flag constructor is used by subclasses that set up the handle themselves. It
			// only records the dispatch mode and sends no init.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDelegate (IntPtr handle) : base(handle)
		{
			// Wraps an existing native object without sending init, so the handle must already be
			// initialized.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		#endregion

		#region Methods

		/// <summary>
		/// The selector keeps its trailing colon for the single argument. Renaming the C# method is
		/// harmless, but changing the export string breaks the native call.
		/// </summary>
		[Export ("addBlackBerryBackupSearchPath:")]
		public virtual void AddBlackBerryBackupSearchPath (NSString searchPath)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("cancelBB10BackupDecrypt")]
		public virtual void CancelBB10BackupDecrypt ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The method name starts lower-case, unlike its neighbours. Callers bind through the
		/// export string, not the C# name.
		/// </summary>
		[Export ("canceliCloudDownload:")]
		public virtual void canceliCloudDownload (NSDictionary backupfileinfo)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("cancelTransfer")]
		public virtual void CancelTransfer ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The device dictionary and the identifier go together. The second selector part,
		/// "forType:", carries the identifier.
		/// </summary>
		[Export ("changeConnectDevice:forType:")]
		public virtual void ChangeConnectDevice (NSDictionary deviceInfo, MobileIdentifier nMobileID)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeiTunesMusicSelects:")]
		public virtual void ChangeiTunesMusicSelects (NSArray selects)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeoneDriveBackup:")]
		public virtual void ChangeoneDriveBackup (NSString strToken)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeRestoreMode:")]
		public virtual void ChangeRestoreMode (RestoreMode restoreType)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("changeSelectRestore:")]
		public virtual void ChangeSelectRestore (NSDictionary restoreInfo)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// A bool return crosses the bridge as an Objective-C BOOL. An override must not throw back
		/// into native code.
		/// </summary>
		[Export ("checkLocaliCloudPackage")]
		public virtual bool checkLocaliCloudPackage ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("cleanLimitDevices")]
		public virtual void cleanLimitDevices ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The exported selector differs from the C# name. The native side sends
		/// "AndroidUSBDebugShowAgain", so keep that string when renaming.
		/// </summary>
		[Export ("AndroidUSBDebugShowAgain")]
		public virtual void ClickShowAgainButton ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("currentDeviceInfo")]
		public virtual NSString currentDeviceInfo ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("decryptBackupFile:")]
		public virtual void decryptBackupFile (NSDictionary backupfileinfo)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("deleteBackupFile:")]
		public virtual void DeleteBackupFile (NSDictionary deleteFile)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("deleteiCloudBackup:")]
		public virtual void deleteiCloudBackup (NSDictionary backupfileinfo)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("endTransfer")]
		public virtual void EndTransfer ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// Mode and restore type arrive together. The "restore:" part of the selector maps to the
		/// second argument.
		/// </summary>
		[Export ("enterTransModePage:restore:")]
		public virtual void EnterTransferPage (TransMode modeType, RestoreMode restoreType)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The C# name and the selector both use their own spelling, which must be kept exactly as
		/// it stands.
		/// </summary>
		[Export ("exitTranModePage")]
		public virtual void ExitTranferPage ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("forceReloadDevice")]
		public virtual void ForceReloadDevice ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("getBackupDirPath")]
		public virtual NSString getBackupDirPath ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("getDevices")]
		public virtual NSArray GetDevices ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("getDeviceType:")]
		public virtual MobileSystemType GetDeviceType (MobileIdentifier nMobileID)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The selector and the method differ in case, and the value returns as an int, not a bool.
		/// </summary>
		[Export ("getisDeviceLimit")]
		public virtual int getIsDeviceLimit ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("iCloudBackupDownload:")]
		public virtual void iCloudBackupDownload (NSDictionary backupfileinfo)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The credentials are passed through as NSString. The argument order follows
		/// "iCloudLogin:password:".
		/// </summary>
		[Export ("iCloudLogin:password:")]
		public virtual void ICloudLogin (NSString AppleID, NSString password)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("iCloudSignOut")]
		public virtual void iCloudSignOut ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("isRegistered")]
		public virtual int IsRegistered ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The C# name differs from the "oldLimitCount" selector, so only the export string links
		/// it to native callers.
		/// </summary>
		[Export ("oldLimitCount")]
		public virtual int limitCount ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("ParseiCloudBackupInfo")]
		public virtual void ParseiCloudBackupInfo ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("perDownloadedICloudBackupInfos")]
		public virtual NSArray perDownloadedICloudBackupInfos ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The C# name says "SE", but the selector is "prepareWipeData:". The task id is a plain
		/// int.
		/// </summary>
		[Export ("prepareWipeData:")]
		public virtual void prepareSEWipeData (int nTaskID)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("randomReplaceMobile")]
		public virtual void RandomReplaceMobile ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("readSupportedList")]
		public virtual void ReadSupportedList ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("rebootiOSdevice")]
		public virtual void RebootiOSdevice ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("retryConnectDevice:")]
		public virtual void RetryConnectDevice (MobileIdentifier nMobileID)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("selectiCloudBackup:")]
		public virtual void selectiCloudBackup (NSDictionary backupfileinfo)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The plain C# strings are marshalled to NSString on each call. The third selector part,
		/// "orSecretKey:", maps to the parameter spelled orSecrectKey.
		/// </summary>
		[Export ("sendBlackBerry10KeyWithAccount:Password:orSecretKey:")]
		public virtual void SendBlackBerry10KeyWithAccount (string account, string Password, string orSecrectKey)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("setClearDestination:")]
		public virtual void setClearDestination (bool bClear)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The selector "setContent:isTransfer:" maps positionally to the content value and the
		/// flag.
		/// </summary>
		[Export ("setContent:isTransfer:")]
		public virtual void SetContentTransfering (TransferContent nContent, bool bTransfer)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("showRegistedSheet")]
		public virtual void ShowRegisteSheet ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("startWipeData")]
		public virtual void startSEWipeData ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("startTransfer")]
		public virtual void StartTransfer ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("stopConnectDevice:")]
		public virtual void StopConnectDevice (MobileIdentifier nMobileID)
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("stopWipeData")]
		public virtual void stopSEWipeData ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("swapSourceAndDestination")]
		public virtual void SwapSourceAndDestination ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		[Export ("trialRegist")]
		public virtual void TrialRegist ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// The C# name does not follow the "oldlimitDevices" selector. Only the export attribute
		/// ties the two together.
		/// </summary>
		[Export ("oldlimitDevices")]
		public virtual NSArray usedDevieInfo ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		/// <summary>
		/// This exports under "oldlimitEmail" with a different C# name. Rename the method freely,
		/// but keep the string.
		/// </summary>
		[Export ("oldlimitEmail")]
		public virtual NSString usedEmail ()
		{
			// No default implementation (abstract or virtual method)
			throw new You_Should_Not_Call_base_In_This_Method ();
		}

		#endregion
	}
}
