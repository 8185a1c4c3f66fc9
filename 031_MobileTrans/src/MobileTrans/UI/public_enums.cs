/*
 * Integer enumerations for the transfer window. Most of them first list prefixed values and then
 * add aliases that reuse those same numbers under other names. Because an alias shares its
 * target's number, the two compare equal and cannot both be case labels in one switch.
 * Enum.ToString on such a value may return any of its names. A few aliases are built by expression
 * rather than by naming a listed value: ContactsSMS (a bit combination), RestoreModeMobileGo and
 * AlertIDTransferFailedCommon.
 */
namespace MobileTrans.UI
{
	/// <summary>
	/// Select is -1, so a TransMode left at its default holds 0. That value is kTransMode_Phone
	/// (also Normal, OneClickMode and TransferMode), not None.
	/// </summary>
	public enum TransMode
	{
		kTransMode_Select = -1,	
		kTransMode_Phone = 0,			        
		kTransMode_Restore = 1,		    
		kTransMode_Backup = 2,
		kTransMode_Erase = 3,
		// The names the program's files use for these values.
		None = kTransMode_Select,
		/// <summary>
		/// These three aliases all equal 0, so a test against any one of them matches the other
		/// two.
		/// </summary>
		OneClickMode = kTransMode_Phone,
		Normal = kTransMode_Phone,
		TransferMode = kTransMode_Phone,
		// The program's controller calls the mode that backs a phone up to a file RestoreMode (its
		// destination is the backup file) and the one that restores a phone from a backup
		// BackupMode (the backup is its source).
		RestoreMode = kTransMode_Backup,
		/// <summary>
		/// Restore and BackupMode are both 1, and Backup and RestoreMode are both 2, so Backup ==
		/// RestoreMode is true.
		/// </summary>
		Restore = kTransMode_Restore,
		BackupMode = kTransMode_Restore,
		Backup = kTransMode_Backup,
		WipeMode = kTransMode_Erase,

	};
	
	/// <summary>
	/// Values run from 0 to 4. Only StartCopy and EndCopy have aliases (TransferData is 1,
	/// TransferResult is 2), so code written with the short names can reach only those two places.
	/// </summary>
	public enum FunctionOrderFrontPlace
	{
		kFunctionOrderFrontPlace_GetStarted = 0,
		kFunctionOrderFrontPlace_StartCopy = 1,
		kFunctionOrderFrontPlace_EndCopy = 2,
		kFunctionOrderFrontPlace_MainMenuBeforeCopy = 3,
		kFunctionOrderFrontPlace_MainMenuAfterCopy = 4,
		// The names the program's files use for these values.
		TransferData = kFunctionOrderFrontPlace_StartCopy,
		TransferResult = kFunctionOrderFrontPlace_EndCopy,

	};
	
	/// <summary>
	/// Target and Dest are both 1, so Dest is another spelling of Target rather than a third
	/// identifier.
	/// </summary>
	public enum MobileIdentifier
	{
		kMobileIdentifier_Source = 0,
		kMobileIdentifier_Target = 1,
		// The names the program's files use for these values.
		Source = kMobileIdentifier_Source,
		Target = kMobileIdentifier_Target,
		Dest = kMobileIdentifier_Target,

	};
	
	/// <summary>
	/// WelcomePage, RequiredConnect and UnKnown all equal 0, so an unknown state cannot be told
	/// apart from the welcome state by value. kMobileState_WinPhone (4) has no alias.
	/// </summary>
	public enum MobileState
	{
		kMobileState_Welcome = 0,            
		kMobileState_Connecting = 1,         
		kMobileState_ConnectFailed = 2,      
		kMobileState_ConnectSucceed = 3,     
		kMobileState_WinPhone = 4,
		// The names the program's files use for these values.
		WelcomePage = kMobileState_Welcome,
		RequiredConnect = kMobileState_Welcome,
		UnKnown = kMobileState_Welcome,
		ConnectingPage = kMobileState_Connecting,
		DisConnected = kMobileState_ConnectFailed,
		Connected = kMobileState_ConnectSucceed,

	};
	
	/// <summary>
	/// Unknown is -1, outside the 0 to 7 range of the other states, so default(TransferState) is 0,
	/// which is Normal (Transfering).
	/// </summary>
	public enum TransferState
	{
		kTransferState_Unknown = -1,                        
		kTransferState_Normal = 0,                          
		kTransferState_DeviceDisconnected = 1,              
		kTransferState_Succeed = 2,                         
		kTransferState_iOSRebooting = 3,                    
		kTransferState_WillCancel = 4,                      
		kTransferState_Canceling = 5,                       
		kTransferState_DidCancel = 6,                       
		kTransferState_iOS8WaitTypePassword = 7,
		// The names the program's files use for these values.
		Transfering = kTransferState_Normal,
		/// <summary>
		/// CancelFailed and Transfering both equal 0, so a state set to CancelFailed reads back as
		/// Transfering.
		/// </summary>
		CancelFailed = kTransferState_Normal,
		End = kTransferState_Succeed,
		Rebooting = kTransferState_iOSRebooting,
		CancelingTask = kTransferState_WillCancel,
		/// <summary>
		/// TaskCanced holds 5 (kTransferState_Canceling), while TransferCancel holds 6
		/// (kTransferState_DidCancel).
		/// </summary>
		TaskCanced = kTransferState_Canceling,
		TransferCancel = kTransferState_DidCancel,

	};
	
	/// <summary>
	/// Success is 0 here, so a result variable left at its default already equals
	/// DownloadBackup_Success.
	/// </summary>
	public enum DownloadBackupResult
	{
		DownloadBackup_Success = 0,			
		DownloadBackup_Fail = 1,						
		DownloadBackup_Abort = 2				
	};
	
	/// <summary>
	/// Success is also 0 here. NoBackup (2) is a separate value from Fail (1), so a test for Fail
	/// does not match it.
	/// </summary>
	public enum ParseBackupInfoResult
	{
		ParseBackupInfo_Success = 0,		
		ParseBackupInfo_Fail = 1,		
		ParseBackupInfo_NoBackup = 2	
	};
	
	/// <summary>
	/// Each content kind has its own bit, from 0x1 to 0x80, so a selection of several kinds is an
	/// OR of values, and a kind is tested with (value &amp; kind) != 0. None is 0. The enum has no
	/// Flags attribute, so ToString on an unnamed combination such as 0x5 gives the number rather
	/// than a list of names.
	/// </summary>
	public enum TransferContent
	{
		kTransferContent_None = 0x0,								
		kTransferContent_Contacts = 0x1,							
		kTransferContent_SMS = 0x2,									
		kTransferContent_Calllog = 0x4,								
		kTransferContent_Application = 0x8,							
		kTransferContent_Picture = 0x10,							
		kTransferContent_Music = 0x20,								
		kTransferContent_Video = 0x40,								
		/// <summary>
		/// The only content kind with no alias.
		/// </summary>
		kTransfercontent_Calendar = 0x80,
		// The names the program's files use for these values.
		Contact = kTransferContent_Contacts,
		TransferContactContent = kTransferContent_Contacts,
		Sms = kTransferContent_SMS,
		SMS = kTransferContent_SMS,
		TransferSmsContent = kTransferContent_SMS,
		Calllog = kTransferContent_Calllog,
		Call = kTransferContent_Calllog,
		TransferCallLogContent = kTransferContent_Calllog,
		App = kTransferContent_Application,
		APP = kTransferContent_Application,
		Applications = kTransferContent_Application,
		TransferAppContent = kTransferContent_Application,
		Photo = kTransferContent_Picture,
		Photos = kTransferContent_Picture,
		TransferPictureContent = kTransferContent_Picture,
		Music = kTransferContent_Music,
		AUDIO = kTransferContent_Music,
		TransferMusicContent = kTransferContent_Music,
		Video = kTransferContent_Video,
		TransferVideoContent = kTransferContent_Video,
		/// <summary>
		/// 0x1 | 0x2 = 3, the one named combination. It differs from each single kind, so value ==
		/// Contact is false for it, while (value &amp; Contact) != 0 is true.
		/// </summary>
		ContactsSMS = kTransferContent_Contacts | kTransferContent_SMS,

	};
	
	/// <summary>
	/// Loaded and Normal both equal 3, and None and Default both equal 0. LoadFailed (2) has no
	/// alias.
	/// </summary>
	public enum TransferContentState
	{
		kTransferContentState_Welcome = 0,
		kTransferContentState_Loading = 1,
		kTransferContentState_LoadFailed = 2,
		kTransferContentState_LoadSucceed = 3,
		kTransferContentState_NotSupport = 4,
		// The names the program's files use for these values.
		Default = kTransferContentState_Welcome,
		None = kTransferContentState_Welcome,
		Loading = kTransferContentState_Loading,
		Loaded = kTransferContentState_LoadSucceed,
		Normal = kTransferContentState_LoadSucceed,
		NotSupport = kTransferContentState_NotSupport,
		NonSupport = kTransferContentState_NotSupport,

	};
	
	/// <summary>
	/// Copying (4) and StartWaiting (5) are numbered after TransferSucceed (3), so a range test
	/// such as state &gt;= Finished also matches them.
	/// </summary>
	public enum TransferTaskState
	{
		kTransferTaskState_Unknown = -1,						
		kTransferTaskState_Waiting = 0,							
		kTransferTaskState_Transfering = 1,						
		kTransferTaskState_TransferFailed = 2,					
		kTransferTaskState_TransferSucceed = 3,					
		kTransferTaskState_Copying = 4,							
		kTransferTaskState_StartWaiting = 5,
		// The names the program's files use for these values.
		Init = kTransferTaskState_Waiting,
		Transfering = kTransferTaskState_Transfering,
		Failed = kTransferTaskState_TransferFailed,
		Finished = kTransferTaskState_TransferSucceed,

	};
	
	/// <summary>
	/// Only Waiting, Transfering and Finished have aliases. Loading (3) through Failed (6) are
	/// numbered above Finished (2), so state &gt;= Finished matches them too.
	/// </summary>
	public enum TransferGroupState
	{
		kTransferGroupState_Unknown = -1,					
		kTransferGroupState_Waiting = 0,					
		kTransferGroupState_Transfering = 1,				
		kTransferGroupState_Finished = 2,					
		kTransferGroupState_Loading = 3,					
		kTransferGroupState_Loaded = 4,						
		kTransferGroupState_Synchroning = 5,				
		kTransferGroupState_Failed = 6,
		// The names the program's files use for these values.
		Waiting = kTransferGroupState_Waiting,
		Transfering = kTransferGroupState_Transfering,
		Finished = kTransferGroupState_Finished,

	};
	
	/// <summary>
	/// None is -1, so default(RestoreMode) is 0, which is kRestoreMode_FromMobileTrans
	/// (RestoreModeBak), not None.
	/// </summary>
	public enum RestoreMode
	{
		kRestoreMode_None = -1,                
		kRestoreMode_FromMobileTrans = 0,      
		kRestoreMode_FromBlackBerry = 1,       
		kRestoreMode_FromiTunesBackup = 2,     
		kRestoreMode_FromiTunesMusic = 3,      
		kRestoreMode_FromiCloud = 4,            
		kRestoreMode_FromOneDriver = 5,
		// The names the program's files use for these values.
		RestoreModeNone = kRestoreMode_None,
		RestoreModeBak = kRestoreMode_FromMobileTrans,
		RestoreModeBlackBerry = kRestoreMode_FromBlackBerry,
		RestoreModeiTunesFile = kRestoreMode_FromiTunesBackup,
		RestoreModeiTunesMusic = kRestoreMode_FromiTunesMusic,
		// The window offers no such source, so this takes a number the window never sends.
		RestoreModeMobileGo = kRestoreMode_FromOneDriver + 1,

	};
	
	/// <summary>
	/// Listed IDs run from 1 to 37 with no gaps and no member is 0, so default(TransferAlertID) has
	/// no name.
	/// </summary>
	public enum TransferAlertID
	{  
		kTransferAlertID_ComfirmCancelTransfer = 1,                                              
		kTransferAlertID_AndroidSetDefaultSMSApplication = 2,                                    
		kTransferAlertID_AndroidRestoreDefaultSMSApplication = 3,                                
		kTransferAlertID_iOSMusicPrivacyError = 4,                                               
		kTransferAlertID_iOSFindMyiPhoneError = 5,                                               
		kTransferAlertID_iOSBackupEncryptError = 6,                                              
		kTransferAlertID_SpaceNotEnoughError = 7,                                                
		kTransferAlertID_CloseiCloud = 8,                                                        
		kTransferAlertID_InstalliTunes = 9,                                                      
		kTransferAlertID_TransferSuccess = 10,                                                   
		kTransferAlertID_iOS7Authorization = 11,                                                 
		kTransferAlertID_iOSReadMusicFailed = 12,                                                
		kTransferAlertID_iOSUnkeepPasscode = 13,                                                 
		kTransferAlertID_AllowUnmarketInstall = 14,                                              
		kTransferAlertID_AllowReinstallApplication = 15,                                         
		kTransferAlertID_iTunesDBError = 16,                                                     
		kTransferAlertID_iTunesCDBError = 17,                                                    
		kTransferAlertID_DiskNotEnoughError = 18,                                                
		kTransferAlertID_iOSUnkeepPasscodeSMSTransfer = 19,                                      
		kTransferAlertID_iTunesBackupFileEncrypted = 20,                                         
		kTransferAlertID_BlackBerryBackupFileEncrypted = 21,                                     
		kTransferAlertID_CloseiTunesTip = 22,                                                    
		kTransferAlertID_BackupSpaceNotEnoughError = 23,                                         
		kTransferAlertID_TransLimit5thDeviceTip = 24,                                            
		kTransferAlertID_TransLimit6thDeviceTip = 25,                                            
		kTransferAlertID_SEiTunesVersionLess107 = 26,                                            
		kTransferAlertID_SEAndroidinternalStorage = 27,                                          
		kTransferAlertID_JumpToSE = 28,                                                          
		kTransferAlertID_DeviceDisconnect = 29,                                                  
		kTransferAlertID_SE_iOSFindMyiPhoneError = 30,                                           
		kTransferAlertID_SE_iOSUnkeepPasscodeError = 31,                                         
		kTransferAlertID_SE_iOSBackupEncryptError = 32,                                          
		kTransferAlertID_iOSUnkeepPasscodeSMSLoad = 33, 
		kTransferAlertID_iTunesVersionLess114 = 34,                                              
		kTransferAlertID_WAFDeviceExpire = 35,                                                  
		kTransferAlertID_WAFTimeExpire = 36,															    
		kTransferAlertID_iOS11Authorization = 37,
		// The names the program's files use for these values.
		CancelTransferCommonAlert = kTransferAlertID_ComfirmCancelTransfer,
		SetDefaultSmsApp = kTransferAlertID_AndroidSetDefaultSMSApplication,
		AlertIDSetDefaultSMS = kTransferAlertID_AndroidSetDefaultSMSApplication,
		RestoreDefaultSmsApp = kTransferAlertID_AndroidRestoreDefaultSMSApplication,
		AlertIDRestoreDefaultSMS = kTransferAlertID_AndroidRestoreDefaultSMSApplication,
		TransferEncrytedBackupDetected = kTransferAlertID_iOSBackupEncryptError,
		CannotBackupEncryptedPhoneWithPasswordError = kTransferAlertID_iOSBackupEncryptError,
		/// <summary>
		/// NoSpace, CleanAndContinue and AlertIDTransferFailedNoSpace all equal 7, so all three
		/// name one alert.
		/// </summary>
		NoSpace = kTransferAlertID_SpaceNotEnoughError,
		CleanAndContinue = kTransferAlertID_SpaceNotEnoughError,
		AlertIDTransferFailedNoSpace = kTransferAlertID_SpaceNotEnoughError,
		ConnectAuthorizeTip = kTransferAlertID_iOS7Authorization,
		/// <summary>
		/// ConnectUnlockTip, FileMaybeModified and CannotBackupEncryptedPhone all equal 13.
		/// </summary>
		ConnectUnlockTip = kTransferAlertID_iOSUnkeepPasscode,
		FileMaybeModified = kTransferAlertID_iOSUnkeepPasscode,
		CannotBackupEncryptedPhone = kTransferAlertID_iOSUnkeepPasscode,
		UnknowSourceInstalled = kTransferAlertID_AllowUnmarketInstall,
		ALLOW_UNMARKET = kTransferAlertID_AllowUnmarketInstall,
		ALLOW_INSTALL = kTransferAlertID_AllowReinstallApplication,
		TransferiTunesStatus2008r2 = kTransferAlertID_iTunesDBError,
		TransferiTunesStatus2011r2 = kTransferAlertID_iTunesCDBError,
		iTunesAlert = kTransferAlertID_iTunesBackupFileEncrypted,
		BlackberryAlert = kTransferAlertID_BlackBerryBackupFileEncrypted,
		iTunesOpenAlert = kTransferAlertID_CloseiTunesTip,
		DeviceLimitCount_PreRemindMessage = kTransferAlertID_TransLimit5thDeviceTip,
		DeviceLimitCount = kTransferAlertID_TransLimit6thDeviceTip,
		Android444Tip = kTransferAlertID_SEAndroidinternalStorage,
		DislayDetailInfo = kTransferAlertID_JumpToSE,
		ResetDeviceTip = kTransferAlertID_DeviceDisconnect,
		ShowFindMyiPhoneTip = kTransferAlertID_SE_iOSFindMyiPhoneError,
		ShowItunesBackingupTip = kTransferAlertID_SE_iOSUnkeepPasscodeError,
		ShowCloudTurnOnTip = kTransferAlertID_SE_iOSBackupEncryptError,
		ResetDevicetooLowTip = kTransferAlertID_iTunesVersionLess114,
		// A message save that failed: the phone would not let its messages be read (locked), its
		// message sync is off (messages kept in iCloud), or another cause, which the window has
		// no alert of its own for.
		AlertIDTransferFailedNotRead = kTransferAlertID_iOSUnkeepPasscodeSMSTransfer,
		AlertIDTransferFailedSyncDisabled = kTransferAlertID_CloseiCloud,
		/// <summary>
		/// 38 is one past the highest listed ID (37), so it shares its number with no other alert.
		/// </summary>
		AlertIDTransferFailedCommon = 38,

	};
	
	/// <summary>
	/// Wait (2) sits between Wiping (1) and Success (3) and has no alias, and neither does None
	/// (0).
	/// </summary>
	public enum WipeStatus
	{
		kWipeStatus_None = 0,
		kWipeStatus_Wiping = 1,
		kWipeStatus_Wait = 2,
		kWipeStatus_Success = 3,
		kWipeStatus_Failed = 4,
		// The names the program's files use for these values.
		WipeActive = kWipeStatus_Wiping,
		WipeComplete = kWipeStatus_Success,
		WipeFailed = kWipeStatus_Failed,

	};
	
	/// <summary>
	/// NoError is 0. The other codes form three blocks: 1000 to 1013, 2000 to 2001, and 3000. Each
	/// alias reuses one listed code, so any other number has no name, and ToString returns it as
	/// digits.
	/// </summary>
	public enum KnowedTaskErrorCode
	{
		kKnowedTaskErrorCode_NoError = 0,
		kKnowedTaskErrorCode_FileError = 1000,
		kKnowedTaskErrorCode_NoSpace = 1001,
		kKnowedTaskErrorCode_MissComponent = 1002,
		kKnowedTaskErrorCode_ContainerError = 1003,
		kKnowedTaskErrorCode_OlderSDK = 1004,
		kKnowedTaskErrorCode_SharedUserIncompatible = 1005,
		kKnowedTaskErrorCode_Dexpot = 1006,
		kKnowedTaskErrorCode_AlreadyExists = 1007,
		kKnowedTaskErrorCode_ConflictingProvider = 1008,
		kKnowedTaskErrorCode_InconsistentCertificates = 1009,
		kKnowedTaskErrorCode_MainfestMalformed = 1010,
		kKnowedTaskErrorCode_UnexpectedException = 1011,
		kKnowedTaskErrorCode_NoCertificates = 1012,
		kKnowedTaskErrorCode_UpdateIncompatible = 1013,
		kKnowedTaskErrorCode_InstallFailed_InvalidAPK = 2000,
		kKnowedTaskErrorCode_InstallFailed_MediaUnavilable = 2001,
		kKnowedTaskErrorCode_NotSupportCopy = 3000,
		// The names the program's files use for these values.
		AccessDenied = kKnowedTaskErrorCode_FileError,
		NoSpace = kKnowedTaskErrorCode_NoSpace,
		MissingComponent = kKnowedTaskErrorCode_MissComponent,
		ContainerError = kKnowedTaskErrorCode_ContainerError,
		OlderSdk = kKnowedTaskErrorCode_OlderSDK,
		SharedUserIncompatible = kKnowedTaskErrorCode_SharedUserIncompatible,
		DexoptDuplicated = kKnowedTaskErrorCode_Dexpot,
		AlreadyExits = kKnowedTaskErrorCode_AlreadyExists,
		ProviderDuplicated = kKnowedTaskErrorCode_ConflictingProvider,
		CertificatesDuplicated = kKnowedTaskErrorCode_InconsistentCertificates,
		ManifestIllegal = kKnowedTaskErrorCode_MainfestMalformed,
		UnknownException = kKnowedTaskErrorCode_UnexpectedException,
		CertificatesLack = kKnowedTaskErrorCode_NoCertificates,
		DuplicatedVersions = kKnowedTaskErrorCode_UpdateIncompatible,
		FileNotAvailable = kKnowedTaskErrorCode_InstallFailed_InvalidAPK,
		MediaNotSupported = kKnowedTaskErrorCode_InstallFailed_MediaUnavilable,
		PhoneTransferMainNotSupportCopy = kKnowedTaskErrorCode_NotSupportCopy,

	};
	
	public enum DataCollectType
	{
		kDataCollectType_Common = 0,
		kDataCollectType_AutoCreated = 1,
		kDataCollectType_CustomString = 2
	};
	
	/// <summary>
	/// Others and Unknown share 0, which is also the default value. DeviceSystem below gives iOS
	/// and Android 0 and 1 instead of 1 and 2, so a value cast directly between the two enums
	/// changes meaning.
	/// </summary>
	public enum MobileSystemType
	{
		kMobileSystemType_Unknown = 0,
		kMobileSystemType_iOS = 1,
		kMobileSystemType_Android = 2,
		// The names the program's files use for these values.
		Others = kMobileSystemType_Unknown,
		iOS = kMobileSystemType_iOS,
		Android = kMobileSystemType_Android,

	};
	
	/// <summary>
	/// OK is 0, so an unset result already equals LogoinAuth_OK.
	/// </summary>
	public enum LogoinAuthResult
	{
		LogoinAuth_OK = 0,								
		LogoinAuth_Error = 1,								
		LogoinAuth_RequestTimeout = 2,							
	};
	
	/// <summary>
	/// Wphone is 2, the same number as MobileSystemType's Android, so a direct cast from this enum
	/// turns it into Android.
	/// </summary>
	public enum DeviceSystem
	{
		DeviceSystem_iOS = 0,							
		DeviceSystem_Android = 1,							
		DeviceSystem_Wphone = 2,							
	};
}
