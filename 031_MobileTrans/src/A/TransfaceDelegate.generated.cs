#pragma warning disable 109
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

namespace A {
	/// <summary>
	/// Model plus Register publishes this type to the Objective-C runtime under the name
	/// TransfaceDelegate, so native code reaches the overrides through the Export selectors rather
	/// than through the C# method names.
	/// </summary>
	[Model]
	[Register ("TransfaceDelegate", true)]
	public class TransfaceDelegate : NSObject {
		
		//Empty constructor used to create managed representation
		// when one already exists (state is preserved)
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransfaceDelegate () : base (NSObjectFlag.Empty)
		{
			// The flag is true only when the object's runtime type lives in the same assembly as
			// IOSSDK.this_assembly; a subclass declared in another assembly gets false.
			IsDirectBinding = GetType ().Assembly == global::A.IOSSDK.this_assembly;
			// The branch must follow the flag, because the two send helpers target different
			// receivers and mixing them would run init on the wrong class.
			if (IsDirectBinding) {
				// For a direct binding, init is sent straight to this.Handle through objc_msgSend,
				// and the returned pointer becomes the object's handle.
				InitializeHandle (global::A.IOSSDK.objc_msgSend_intptr (this.Handle, Selector.Init), "init");
			} else {
				// For a derived type from another assembly, init is sent through objc_msgSendSuper
				// on SuperHandle, so the superclass implementation of init runs for the subclass
				// instance.
				InitializeHandle (global::A.IOSSDK.objc_msgSendSuper_intptr (this.SuperHandle, Selector.Init), "init");
			}
		}

		// This constructor is present in some subclass and we need to make it
		// accessible to our subclasses
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public TransfaceDelegate (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Constructing through this overload always throws InvalidOperationException before
			// any native handle is initialized, so building or unarchiving an instance via
			// initWithCoder: does not work for this class.
			throw new InvalidOperationException ("You should never see this message, please file a bug on http://bugzilla.xamarin.com");
		}

		// This constructor is used when creating managed representation
		// for unmanaged class instances (in SetupMethods for example)
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDelegate (NSObjectFlag t) : base (t)
		{
			// Only the binding flag is computed here; unlike the parameterless constructor, no
			// init message is sent.
			IsDirectBinding = GetType ().Assembly == global::A.IOSSDK.this_assembly;
		}

		// Constructor used to create the managed representation from a pointer to
		// an existing Objective-C instance.
 		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDelegate (nint handle) : base (handle)
		{
			// The native object already exists behind the given handle, so this constructor sets
			// the binding flag and sends no init message.
			IsDirectBinding = GetType ().Assembly == global::A.IOSSDK.this_assembly;
		}


		// -(void)addBlackBerryBackupSearchPath:(NSString*)path;
		[Export ("addBlackBerryBackupSearchPath:")]
		public virtual void AddBlackBerryBackupSearchPath (NSString path)
		{
			// Every base body in this class throws You_Should_Not_Call_base_In_This_Method, so an
			// override that chains to base propagates that exception back to the native caller
			// instead of completing.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)cancelBB10BackupDecrypt;
		[Export ("cancelBB10BackupDecrypt")]
		public virtual void CancelBB10BackupDecrypt ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)canceliCloudDownload:(NSDictionary*)backup;
		[Export ("canceliCloudDownload:")]
		public virtual void CanceliCloudDownload (NSDictionary backup)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)cancelTransfer;
		[Export ("cancelTransfer")]
		public virtual void CancelTransfer ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)changeConnectDevice:(NSDictionary*)deviceInfo forType:(DeviceType)devType;
		[Export ("changeConnectDevice:forType:")]
		public virtual void ChangeConnectDevice (NSDictionary deviceInfo, DeviceType devType)
		{
			// The Objective-C selector carries two arguments, and the colon-separated Export
			// string must keep both parts in order for native calls to find this override.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)changeiTunesMusicSelects:(NSArray*)deviceInfo;
		[Export ("changeiTunesMusicSelects:")]
		public virtual void ChangeiTunesMusicSelects (NSArray deviceInfo)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)changeoneDriveBackup:(NSString*)backup;
		[Export ("changeoneDriveBackup:")]
		public virtual void ChangeoneDriveBackup (NSString backup)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)changeRestoreMode:(ExecuteMode)mode;
		[Export ("changeRestoreMode:")]
		public virtual void ChangeRestoreMode (ExecuteMode mode)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)changeSelectRestore:(NSDictionary*)selects;
		[Export ("changeSelectRestore:")]
		public virtual void ChangeSelectRestore (NSDictionary selects)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(bool)checkLocaliCloudPackage;
		[Export ("checkLocaliCloudPackage")]
		public virtual bool CheckLocaliCloudPackage ()
		{
			// The base supplies no value, so an override must return the bool itself; the same
			// holds for every method here that declares a return type.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)cleanLimitDevices;
		[Export ("cleanLimitDevices")]
		public virtual void CleanLimitDevices ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)AndroidUSBDebugShowAgain;
		[Export ("AndroidUSBDebugShowAgain")]
		public virtual void AndroidUSBDebugShowAgain ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(NSString*)currentDeviceInfo;
		[Export ("currentDeviceInfo")]
		public virtual NSString CurrentDeviceInfo ()
		{
			// An override returns an NSString object that native code receives as its result.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)decryptBackupFile:(NSDictionary*)decryptSelect;
		[Export ("decryptBackupFile:")]
		public virtual void DecryptBackupFile (NSDictionary decryptSelect)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)deleteBackupFile:(NSDictionary*)backup;
		[Export ("deleteBackupFile:")]
		public virtual void DeleteBackupFile (NSDictionary backup)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)deleteiCloudBackup:(NSDictionary*)backup;
		[Export ("deleteiCloudBackup:")]
		public virtual void DeleteiCloudBackup (NSDictionary backup)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)endTransfer;
		[Export ("endTransfer")]
		public virtual void EndTransfer ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)enterTransModePage:(TranModeUIMode)mode restore:(ExecuteMode)execMode;
		[Export ("enterTransModePage:restore:")]
		public virtual void EnterTransModePage (TranModeUIMode mode, ExecuteMode execMode)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)exitTranModePage;
		[Export ("exitTranModePage")]
		public virtual void ExitTranModePage ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)forceReloadDevice;
		[Export ("forceReloadDevice")]
		public virtual void ForceReloadDevice ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(NSString*)getBackupDirPath;
		[Export ("getBackupDirPath")]
		public virtual NSString GetBackupDirPath ()
		{
			// Like the other getters, the base body cannot supply a path, so callers get the
			// exception unless a subclass overrides it.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(NSArray*)getDevices;
		[Export ("getDevices")]
		public virtual NSArray GetDevices ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(enum RetError)getDeviceType:(DeviceType)devType;
		[Export ("getDeviceType:")]
		public virtual RetError GetDeviceType (DeviceType devType)
		{
			// The return type is the RetError enum, so an override must produce one of its values.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(int)getisDeviceLimit;
		[Export ("getisDeviceLimit")]
		public virtual int GetisDeviceLimit ()
		{
			// The native side declares an int return here, and the override must return it
			// directly.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)iCloudBackupDownload:(NSDictionary*)selectBackup;
		[Export ("iCloudBackupDownload:")]
		public virtual void iCloudBackupDownload (NSDictionary selectBackup)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)iCloudLogin:(NSString*)appleid password:(NSString*)password;
		[Export ("iCloudLogin:password:")]
		public virtual void iCloudLogin (NSString appleid, NSString password)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)iCloudSignOut;
		[Export ("iCloudSignOut")]
		public virtual void iCloudSignOut ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(int)isRegistered;
		[Export ("isRegistered")]
		public virtual int IsRegistered ()
		{
			// Same int-returning pattern as the other counters; a subclass that does not override
			// this lets native calls end in the exception.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(int)oldLimitCount;
		[Export ("oldLimitCount")]
		public virtual int OldLimitCount ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)ParseiCloudBackupInfo;
		[Export ("ParseiCloudBackupInfo")]
		public virtual void ParseiCloudBackupInfo ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(NSArray*)perDownloadedICloudBackupInfos;
		[Export ("perDownloadedICloudBackupInfos")]
		public virtual NSArray PerDownloadedICloudBackupInfos ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)prepareWipeData:(int)index;
		[Export ("prepareWipeData:")]
		public virtual void PrepareWipeData (int index)
		{
			// The index is passed through as a plain int with no range check in this layer, so any
			// bounds validation has to happen in the override.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)randomReplaceMobile;
		[Export ("randomReplaceMobile")]
		public virtual void RandomReplaceMobile ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)readSupportedList;
		[Export ("readSupportedList")]
		public virtual void ReadSupportedList ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)rebootiOSdevice;
		[Export ("rebootiOSdevice")]
		public virtual void RebootiOSdevice ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)retryConnectDevice:(DeviceType)devType;
		[Export ("retryConnectDevice:")]
		public virtual void RetryConnectDevice (DeviceType devType)
		{
			// The DeviceType value arrives exactly as native code sent it; this layer does not
			// validate it.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)selectiCloudBackup:(NSDictionary*)backup;
		[Export ("selectiCloudBackup:")]
		public virtual void SelectiCloudBackup (NSDictionary backup)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)sendBlackBerry10KeyWithAccount:(NSString*)account Password:(NSString*)password orSecretKey:(NSString*)key;
		[Export ("sendBlackBerry10KeyWithAccount:Password:orSecretKey:")]
		public virtual void SendBlackBerry10KeyWithAccount (string account, string password, string key)
		{
			// Unlike the NSString-typed methods above, this export takes managed string
			// parameters, so each argument arrives as a .NET string.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)setClearDestination:(bool)clear;
		[Export ("setClearDestination:")]
		public virtual void SetClearDestination (bool clear)
		{
			// The bool argument is the only input; the base still throws, so overriding is
			// required for this selector too.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)setContent:(Content*)content isTransfer:(bool)isTransfer;
		[Export ("setContent:isTransfer:")]
		public virtual void SetContent (Content content, bool isTransfer)
		{
			// Two arguments map to the two-part selector setContent:isTransfer:; reordering the C#
			// parameters without changing the Export string would bind them in the wrong order.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)showRegistedSheet;
		[Export ("showRegistedSheet")]
		public virtual void ShowRegistedSheet ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)startWipeData;
		[Export ("startWipeData")]
		public virtual void StartWipeData ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)startTransfer;
		[Export ("startTransfer")]
		public virtual void StartTransfer ()
		{
			// This selector takes no arguments; an override must not chain to base, or the call
			// ends in the exception.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)stopConnectDevice:(DeviceType)devType;
		[Export ("stopConnectDevice:")]
		public virtual void StopConnectDevice (DeviceType devType)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)stopWipeData;
		[Export ("stopWipeData")]
		public virtual void StopWipeData ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)swapSourceAndDestination;
		[Export ("swapSourceAndDestination")]
		public virtual void SwapSourceAndDestination ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)trialRegist;
		[Export ("trialRegist")]
		public virtual void TrialRegist ()
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(NSArray*)oldlimitDevices;
		[Export ("oldlimitDevices")]
		public virtual NSArray Oldlimitdevices ()
		{
			// The C# name differs in case from the selector oldlimitDevices; native code resolves
			// the Export string, so renaming the C# method is harmless while editing the Export
			// text breaks the binding.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(NSString*)oldlimitEmail;
		[Export ("oldlimitEmail")]
		public virtual NSString OldlimitEmail ()
		{
			// The final member follows the same pattern: the base body throws, and an override
			// must return the NSString itself.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}
	}

	/// <summary>
	/// A second model type registered as TransfaceDataCollectDelegate, with the same
	/// four-constructor pattern and throwing base bodies as the class above.
	/// </summary>
	[Model]
	[Register ("TransfaceDataCollectDelegate", true)]
	public class TransfaceDataCollectDelegate : NSObject {
		
		//Empty constructor used to create managed representation
		// when one already exists (state is preserved)
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransfaceDataCollectDelegate () : base (NSObjectFlag.Empty)
		{
			// Same assembly comparison as in TransfaceDelegate: it is true only for types defined
			// in the IOSSDK.this_assembly assembly.
			IsDirectBinding = GetType ().Assembly == global::A.IOSSDK.this_assembly;
			if (IsDirectBinding) {
				// A direct binding sends init to its own handle.
				InitializeHandle (global::A.IOSSDK.objc_msgSend_intptr (this.Handle, Selector.Init), "init");
			} else {
				// A derived type sends init through the superclass handle instead.
				InitializeHandle (global::A.IOSSDK.objc_msgSendSuper_intptr (this.SuperHandle, Selector.Init), "init");
			}
		}

		// This constructor is present in some subclass and we need to make it
		// accessible to our subclasses
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public TransfaceDataCollectDelegate (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Construction through initWithCoder: always throws here as well, before any native
			// handle is initialized.
			throw new InvalidOperationException ("You should never see this message, please file a bug on http://bugzilla.xamarin.com");
		}

		// This constructor is used when creating managed representation
		// for unmanaged class instances (in SetupMethods for example)
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDataCollectDelegate (NSObjectFlag t) : base (t)
		{
			// Only the flag is set; no init message is sent.
			IsDirectBinding = GetType ().Assembly == global::A.IOSSDK.this_assembly;
		}

		// Constructor used to create the managed representation from a pointer to
		// an existing Objective-C instance.
 		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransfaceDataCollectDelegate (nint handle) : base (handle)
		{
			// The handle wraps an existing native object, so no init is sent.
			IsDirectBinding = GetType ().Assembly == global::A.IOSSDK.this_assembly;
		}


		// -(RegStatus)buyOrderFrontPlace;
		[Export ("buyOrderFrontPlace")]
		public virtual RegStatus BuyOrderFrontPlace ()
		{
			// The override must return a RegStatus value, since the base has none to give.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(void)collect:(NSString*)email key:(NSString*)key type:(DataType)type;
		[Export ("collect:key:type:")]
		public virtual void Collect (string email, string key, DataType type)
		{
			// The three arguments bind in order to the collect:key:type: selector parts, and the
			// last one is the DataType enum.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}

		// -(RegStatus)registerOrderFrontPlace;
		[Export ("registerOrderFrontPlace")]
		public virtual RegStatus RegisterOrderFrontPlace ()
		{
			// This is the final export; like BuyOrderFrontPlace, the override must return a
			// RegStatus value and must not chain to base.
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}
	}
}
