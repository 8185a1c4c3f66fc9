/*
 * Wraps an existing native Objective-C class named "Transface" so managed code can drive its
 * windows, alerts and transfer progress display. Each wrapper method and property turns its
 * arguments into native values, sends one Objective-C message through a selector handle cached in
 * a static field, and turns any returned pointer back into a managed object, string, int or bool.
 * Which send path is used is decided once per instance through IsDirectBinding: objc_msgSend on
 * Handle, or objc_msgSendSuper on SuperHandle. Managed strings become temporary native strings
 * that are released right after the message returns, while arrays, numbers, images and delegates
 * pass their existing handles. The window getters and the two delegate setters store the managed
 * object in a matching field, and Dispose clears those fields.
 */
using System;
using System.ComponentModel;

using MonoMac.AppKit;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;

using MobileTrans;

namespace MobileTrans.UI {
    /// <summary>
    /// RegisterAttribute with true marks this type as a wrapper around an Objective-C class that
    /// already exists under the name "Transface", so the runtime binds to that class instead of
    /// registering a new one. Renaming the string breaks the link, because class_ptr below looks
    /// the class up by the same name.
    /// </summary>
    [MonoMac.Foundation.RegisterAttribute ("Transface", true)]
    public class Transface : MonoMac.Foundation.NSObject {
        /// <summary>
        /// Selector handles are resolved once, when the type is first initialized, and every call
        /// reuses them. The strings must match the native method names exactly, case and colons
        /// included. Each colon stands for one argument. For example,
        /// "addTransferGroup:forContent:itemCount:" has three colons, so AddTransferGroup must pass
        /// exactly three values after the selector. A selector with no colon, such as
        /// "closeTransferWindow", is sent with no arguments.
        /// </summary>
        static readonly IntPtr selAddGroupFinishItemCount_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("addGroupFinishItemCount:");
        static readonly IntPtr selAddTransferGroupForContentItemCount_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("addTransferGroup:forContent:itemCount:");
        static readonly IntPtr selAddTransferTaskTitleInGroup_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("addTransferTask:title:inGroup:");
        static readonly IntPtr selAndroidAuthorizeTipWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("androidAuthorizeTipWindow");
        static readonly IntPtr selAndroidRecommendationWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("androidRecommendationWindow");
        static readonly IntPtr selAndroidReconnectTipWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("androidReconnectTipWindow");
        static readonly IntPtr selAuthStatus_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("authStatus:");
        static readonly IntPtr selAuthWithDeviceid_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("authWithDeviceid:");
        static readonly IntPtr selBB10PasswordValidOrBackupDecryptDidFinishedPasswordIsValidKey_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:");
        static readonly IntPtr selClearDataAlertWithPhone_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clearDataAlert:withPhone:");
        static readonly IntPtr selCloseTransferWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("closeTransferWindow");
        static readonly IntPtr selCloseWipeWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("closeWipeWindow");
        static readonly IntPtr selCollectActionLabelValue_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("collect:action:label:value:");
        static readonly IntPtr selCommonAlert_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("commonAlert:");
        static readonly IntPtr selCommonAlertWithString_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("commonAlert:withString:");
        static readonly IntPtr selConfirmContentAlertDestinationPhone_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("confirmContentAlert:destinationPhone:");
        static readonly IntPtr selConnectFailReasonAlert_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("connectFailReasonAlert:");
        static readonly IntPtr selConnectWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("connectWindow");
        static readonly IntPtr selContentDidChangeCheckState_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("content:didChangeCheckState:");
        static readonly IntPtr selContentDidChangeEnable_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("content:didChangeEnable:");
        static readonly IntPtr selContentDidChangeItemCount_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("content:didChangeItemCount:");
        static readonly IntPtr selContentDidChangeState_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("content:didChangeState:");
        static readonly IntPtr selDecryptBackupFileResult_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("decryptBackupFileResult:");
        static readonly IntPtr selDestionationDidChangeClearState_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("destionationDidChangeClearState:");
        static readonly IntPtr selDeviceDisConnectHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("deviceDisConnect");
        static readonly IntPtr selDisplayChildItem_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("displayChildItem:");
        static readonly IntPtr selDisplayiOSRecoveryModeView_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("displayiOSRecoveryModeView:");
        static readonly IntPtr selFeedbackWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("feedbackWindow");
        static readonly IntPtr selGetBlackBerryPasswordWithAccountWithPIN_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("getBlackBerryPasswordWithAccount:withPIN:");
        static readonly IntPtr selGroupDidChangeFinishItemCount_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("group:didChangeFinishItemCount:");
        static readonly IntPtr selGroupDidChangeState_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("group:didChangeState:");
        static readonly IntPtr selHideAboutPanelHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("hideAboutPanel");
        static readonly IntPtr selICloudDownloadProgressSize_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("iCloudDownloadProgress:size:");
        static readonly IntPtr selICloudDownloadResult_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("iCloudDownloadResult:");
        static readonly IntPtr selICloudLoginResult_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("iCloudLoginResult:");
        static readonly IntPtr selInitializeFeedbackUserEmail_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("initializeFeedback:userEmail:");
        static readonly IntPtr selInitializeTrialLimit_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("initializeTrialLimit:");
        /// <summary>
        /// Selector names are case-sensitive, so "InstallDeamonWindow" and "LGPTPWindow" keep their
        /// leading capitals here even though most other selectors begin in lower case.
        /// </summary>
        static readonly IntPtr selInstallDeamonWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("InstallDeamonWindow");
        static readonly IntPtr selIosRecommendationWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("iosRecommendationWindow");
        static readonly IntPtr selIsAuthHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("isAuth");
        static readonly IntPtr selIsLoginHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("isLogin");
        static readonly IntPtr selLGPTPWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("LGPTPWindow");
        static readonly IntPtr selMemberEmailHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("memberEmail");
        static readonly IntPtr selMobileDidChangeConnectProgress_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobile:didChangeConnectProgress:");
        static readonly IntPtr selMobileDidChangeIcon_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobile:didChangeIcon:");
        static readonly IntPtr selMobileDidChangeName_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobile:didChangeName:");
        static readonly IntPtr selMobileDidChangeState_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobile:didChangeState:");
        static readonly IntPtr selMobileDidChangeTotalCapacity_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobile:didChangeTotalCapacity:");
        static readonly IntPtr selMobileDidInstallDeamon_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobile:didInstallDeamon:");
        static readonly IntPtr selMobileDidChangeConnectCount_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("mobileDidChangeConnectCount:");
        static readonly IntPtr selModeChangedRestore_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("modeChanged:restore:");
        static readonly IntPtr selOpenConfirmWipeWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("openConfirmWipeWindow");
        static readonly IntPtr selOpenRestoreWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("openRestoreWindow");
        static readonly IntPtr selOpenWipeWindowForSEHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("openWipeWindowForSE");
        static readonly IntPtr selParseiCloudBackupInfoResultFileinfos_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("ParseiCloudBackupInfoResult:Fileinfos:");
        static readonly IntPtr selPassWordFromiOSBackupEncryWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("passWordFromiOSBackupEncryWindow");
        static readonly IntPtr selRegistVerifyThreadHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("registVerifyThread");
        static readonly IntPtr selRunWAFLimitAlert_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("runWAFLimitAlert:");
        static readonly IntPtr selSetCollectDelegate_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setCollectDelegate:");
        static readonly IntPtr selSetDelegate_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setDelegate:");
        static readonly IntPtr selSetFlipEnabled_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setFlipEnabled:");
        static readonly IntPtr selSetiTunesMusicSelectSize_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setiTunesMusicSelectSize:");
        static readonly IntPtr selSetRestoreData_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setRestoreData:");
        static readonly IntPtr selSetTransferEnabled_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setTransferEnabled:");
        static readonly IntPtr selShowAboutPanelHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("showAboutPanel");
        static readonly IntPtr selShowBlackBerryGuideHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("showBlackBerryGuide");
        static readonly IntPtr selTaskDidChangeState_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("task:didChangeState:");
        static readonly IntPtr selTaskDidChangeTransferProgress_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("task:didChangeTransferProgress:");
        static readonly IntPtr selTaskDidFailWithErrorCode_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("task:didFailWithErrorCode:");
        static readonly IntPtr selTaskDidFailWithErrorDescription_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("task:didFailWithErrorDescription:");
        static readonly IntPtr selTransferDidStartHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferDidStart");
        static readonly IntPtr selTransferLimitTimesHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferLimitTimes");
        static readonly IntPtr selTransferProgressDidChanged_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferProgressDidChanged:");
        static readonly IntPtr selTransferStateDidChanged_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferStateDidChanged:");
        static readonly IntPtr selTransferTaskForSEStatusProgressTaskID_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferTaskForSE:status:progress:taskID:");
        static readonly IntPtr selTransferWillStart_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferWillStart:");
        static readonly IntPtr selTransferWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("transferWindow");
        static readonly IntPtr selTrialLimitWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("trialLimitWindow");
        static readonly IntPtr selTrialLimitWindowReturnStatusHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("trialLimitWindowReturnStatus");
        static readonly IntPtr selUsbDebugTipWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("usbDebugTipWindow");
        static readonly IntPtr selWipeDeviceWillRestartHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("wipeDeviceWillRestart");
        /// <summary>
        /// Native class pointer for "Transface". ClassHandle returns it, so the runtime knows which
        /// Objective-C class every instance of this wrapper stands for. A subclass registered from
        /// another assembly gets its own class, which is why IsDirectBinding is checked per
        /// instance.
        /// </summary>
        static readonly IntPtr class_ptr = MonoMac.ObjCRuntime.Class.GetHandle ("Transface");
        /// <summary>
        /// These thirteen fields hold the managed objects last returned by the window getters, or
        /// last passed to the two delegate setters. Only the matching property writes each field,
        /// and only Dispose clears it. Holding the reference keeps that managed wrapper reachable
        /// for as long as this Transface instance is alive. No getter reads these fields back: each
        /// getter asks the native side again on every call.
        /// </summary>
        object __mt_AndroidAuthorizeTipWindow_var;
        object __mt_AndroidRecommendationWindow_var;
        object __mt_AndroidReconnectTipWindow_var;
        object __mt_CollectDelegate_var;
        object __mt_ConnectWindow_var;
        object __mt_Delegate_var;
        object __mt_FeedbackWindow_var;
        object __mt_InstallDeamonWindow_var;
        object __mt_iOSRecommendationWindow_var;
        object __mt_LGPTPWindow_var;
        object __mt_TransferWindow_var;
        object __mt_TrialLimitWindow_var;
        object __mt_USBDebugTipWindow_var;
        /// <summary>
        /// Default constructor. The base is given NSObjectFlag.Empty so that NSObject does not
        /// allocate or initialize a native object on its own. This constructor then sends "init"
        /// itself and stores the pointer that comes back through InitializeHandle.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("init")]
        [EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
        public Transface () : base (MonoMac.Foundation.NSObjectFlag.Empty) {
            // IsDirectBinding is true when the runtime type of this instance lives in the same
            // assembly as the messaging helpers, that is, for Transface itself. A subclass
            // declared in another assembly gets false.
            IsDirectBinding = GetType ().Assembly == Transface_Main.Messaging.this_assembly;
            if (IsDirectBinding) {
                // For the plain wrapper, "init" goes straight to the native object, and the native
                // object's own implementation answers.
                InitializeHandle (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, MonoMac.ObjCRuntime.Selector.Init), "init");
            } else {
                // For a subclass, "init" is sent to the superclass implementation through
                // SuperHandle. A direct send would dispatch to the subclass's registered class,
                // and an exported managed override could then be re-entered instead of the native
                // base method.
                InitializeHandle (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, MonoMac.ObjCRuntime.Selector.Init), "init");
            }
        }
        
        /// <summary>
        /// The native class does not support archiving, so constructing from an NSCoder throws
        /// InvalidOperationException at once. No native object is ever created on this path.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("initWithCoder:")]
        [EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
        public Transface (MonoMac.Foundation.NSCoder coder) : base (MonoMac.Foundation.NSObjectFlag.Empty) {
            throw new System.InvalidOperationException ("Type does not conform to NSCoding");
        }
        
        /// <summary>
        /// Used by subclasses that create and initialize the native object themselves. Only
        /// IsDirectBinding is set here, and no message is sent.
        /// </summary>
        [EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
        public Transface (MonoMac.Foundation.NSObjectFlag t) : base (t) {
            IsDirectBinding = GetType ().Assembly == Transface_Main.Messaging.this_assembly;
        }

        /// <summary>
        /// Wraps a native Transface object that already exists, given its pointer. No "init" is
        /// sent, so the object must already be initialized on the native side.
        /// </summary>
        [EditorBrowsableAttribute (EditorBrowsableState.Advanced)]
        public Transface (IntPtr handle) : base (handle) {
            IsDirectBinding = GetType ().Assembly == Transface_Main.Messaging.this_assembly;
        }
        /// <summary>
        /// Returns the class looked up by name in class_ptr, which links this managed type to the
        /// native "Transface" class.
        /// </summary>
        public override System.IntPtr ClassHandle { get { return Transface.class_ptr; } }
        
        /// <summary>
        /// Sends only the group ID and no count. Any change to the group's finished count is
        /// therefore made by the native implementation. SetGroupFinishItemCount, by contrast, sends
        /// an absolute count. Like every member here, the method branches on IsDirectBinding: the
        /// direct branch messages Handle, and the other branch messages SuperHandle so a subclass
        /// still reaches the native implementation.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("addGroupFinishItemCount:")]
        public virtual void AddGroupFinishItemCount (int nGroupID) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selAddGroupFinishItemCount_Handle, nGroupID);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selAddGroupFinishItemCount_Handle, nGroupID);
            }
        }
        
        /// <summary>
        /// Registers a group under a caller-chosen integer ID. That same ID is what
        /// AddTransferTask, SetGroupState, SetGroupFinishItemCount and AddGroupFinishItemCount
        /// later pass, and this class stores none of them. The TransferContent value is cast to its
        /// underlying int, so the native side sees the enum's numeric value. Renumbering the enum
        /// changes what the native side receives.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("addTransferGroup:forContent:itemCount:")]
        public virtual void AddTransferGroup (int nGroupID, TransferContent nContent, int nSubItemCount) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int_int (this.Handle, selAddTransferGroupForContentItemCount_Handle, nGroupID, (int) nContent, nSubItemCount);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int_int (this.SuperHandle, selAddTransferGroupForContentItemCount_Handle, nGroupID, (int) nContent, nSubItemCount);
            }
        }
        
        /// <summary>
        /// Adds a task under nTaskID to the group nGroupID. The task ID is the key later given to
        /// SetTaskState, SetTaskProgress and the two SetTaskFail methods. A null title throws
        /// ArgumentNullException before any native string exists, so nothing needs releasing on
        /// that path.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("addTransferTask:title:inGroup:")]
        public virtual void AddTransferTask (int nTaskID, string title, int nGroupID) {
            if (title == null)
                throw new System.ArgumentNullException ("title");
            // The title is copied into a temporary native string that lives only until the
            // ReleaseNative call after the message. If the native side keeps the title, it has to
            // retain or copy it before returning.
            IntPtr ns_title = MonoMac.Foundation.NSString.CreateNative (title);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_IntPtr_int (this.Handle, selAddTransferTaskTitleInGroup_Handle, nTaskID, ns_title, nGroupID);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr_int (this.SuperHandle, selAddTransferTaskTitleInGroup_Handle, nTaskID, ns_title, nGroupID);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_title);
        }
        
        /// <summary>
        /// A null deviceID is sent as nil (IntPtr.Zero) instead of throwing, unlike the string
        /// methods in this class. The int result comes straight from the native method, and this
        /// wrapper gives it no meaning.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("authStatus:")]
        public virtual int authStatus (MonoMac.Foundation.NSString deviceID) {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.int_objc_msgSend_IntPtr (this.Handle, selAuthStatus_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
            } else {
                return Transface_Main.Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selAuthStatus_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
            }
        }
        
        /// <summary>
        /// Uses the same null-to-nil mapping as authStatus and returns the native int unchanged.
        /// Both methods take an NSString rather than a string, so the caller owns that object and
        /// no temporary is created here.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("authWithDeviceid:")]
        public virtual int authWithDeviceid (MonoMac.Foundation.NSString deviceID) {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.int_objc_msgSend_IntPtr (this.Handle, selAuthWithDeviceid_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
            } else {
                return Transface_Main.Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selAuthWithDeviceid_Handle, deviceID == null ? IntPtr.Zero : deviceID.Handle);
            }
        }
        
        /// <summary>
        /// Sends an int, a bool and a string in that order, matching the three colons of the
        /// selector. The key must be non-null even when pwIsValid is false; otherwise
        /// ArgumentNullException is thrown before anything is sent.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:")]
        public virtual void BB10PasswordValidOrBackupDecryptFinished (int errorCode, bool pwIsValid, string key) {
            if (key == null)
                throw new System.ArgumentNullException ("key");
            IntPtr ns_key = MonoMac.Foundation.NSString.CreateNative (key);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_bool_IntPtr (this.Handle, selBB10PasswordValidOrBackupDecryptDidFinishedPasswordIsValidKey_Handle, errorCode, pwIsValid, ns_key);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_bool_IntPtr (this.SuperHandle, selBB10PasswordValidOrBackupDecryptDidFinishedPasswordIsValidKey_Handle, errorCode, pwIsValid, ns_key);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_key);
        }
        
        /// <summary>
        /// The managed name differs from the selector. The native side sees only the exported
        /// "destionationDidChangeClearState:" name, spelled as written. A renamed C# method keeps
        /// working only if the Export string stays the same.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("destionationDidChangeClearState:")]
        public virtual void ChangeDestinationClearState (bool bClear) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, selDestionationDidChangeClearState_Handle, bClear);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDestionationDidChangeClearState_Handle, bClear);
            }
        }
        
        /// <summary>
        /// Exported as "setFlipEnabled:", so on the native side this is the flipEnabled setter. The
        /// bool is passed through unchanged.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("setFlipEnabled:")]
        public virtual void ChangeFlipEnabled (bool bEnabled) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, selSetFlipEnabled_Handle, bEnabled);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetFlipEnabled_Handle, bEnabled);
            }
        }
        
        /// <summary>
        /// Sends the connected-device count as a plain int. No range check is made here, so a
        /// negative or zero count reaches the native side as given.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobileDidChangeConnectCount:")]
        public virtual void ChangeMobieConnectCount (int nCount) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selMobileDidChangeConnectCount_Handle, nCount);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selMobileDidChangeConnectCount_Handle, nCount);
            }
        }
        
        /// <summary>
        /// The device identifier is cast to int, and the float progress passes unchanged. No
        /// clamping happens, so the caller's scale (for example 0 to 1 or 0 to 100) is what the
        /// native side receives.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobile:didChangeConnectProgress:")]
        public virtual void ChangeMobileConnectProgress (MobileIdentifier nMobileID, float fProgress) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_float (this.Handle, selMobileDidChangeConnectProgress_Handle, (int) nMobileID, fProgress);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, selMobileDidChangeConnectProgress_Handle, (int) nMobileID, fProgress);
            }
        }
        
        /// <summary>
        /// There is no null check on icon: icon.Handle is read directly, so a null icon throws
        /// NullReferenceException before any message is sent. The image itself is not copied; the
        /// native side receives the existing NSImage pointer.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobile:didChangeIcon:")]
        public virtual void ChangeMobileIcon (MobileIdentifier nMobileID, MonoMac.AppKit.NSImage icon) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selMobileDidChangeIcon_Handle, (int) nMobileID, icon.Handle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selMobileDidChangeIcon_Handle, (int) nMobileID, icon.Handle);
            }
        }
        
        /// <summary>
        /// Sends the device identifier as an int and isInstall as a bool, in that order, for the
        /// "mobile:didInstallDeamon:" selector.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobile:didInstallDeamon:")]
        public virtual void ChangeMobileInstallDeamon (MobileIdentifier nMobileID, bool isInstall) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_bool (this.Handle, selMobileDidInstallDeamon_Handle, (int) nMobileID, isInstall);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selMobileDidInstallDeamon_Handle, (int) nMobileID, isInstall);
            }
        }
        
        /// <summary>
        /// A null name throws ArgumentNullException. Otherwise the name is copied into a temporary
        /// native string, sent with the device identifier cast to int, and released once the
        /// message returns.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobile:didChangeName:")]
        public virtual void ChangeMobileName (MobileIdentifier nMobileID, string strName) {
            if (strName == null)
                throw new System.ArgumentNullException ("strName");
            IntPtr ns_strName = MonoMac.Foundation.NSString.CreateNative (strName);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selMobileDidChangeName_Handle, (int) nMobileID, ns_strName);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selMobileDidChangeName_Handle, (int) nMobileID, ns_strName);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_strName);
        }
        
        /// <summary>
        /// Both enums are cast to int. The native side therefore keys on the numeric values of
        /// MobileIdentifier and MobileState, not on their names.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobile:didChangeState:")]
        public virtual void ChangeMobileState (MobileIdentifier nMobileID, MobileState nState) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selMobileDidChangeState_Handle, (int) nMobileID, (int) nState);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selMobileDidChangeState_Handle, (int) nMobileID, (int) nState);
            }
        }
        
        /// <summary>
        /// Uses the Int64 send variant so the full 64-bit capacity crosses unchanged. For example,
        /// a capacity of 68,719,476,736 bytes would not fit in an int but arrives here intact.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("mobile:didChangeTotalCapacity:")]
        public virtual void ChangeMobileTotalCapacity (MobileIdentifier nMobileID, long capacity) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_Int64 (this.Handle, selMobileDidChangeTotalCapacity_Handle, (int) nMobileID, capacity);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_Int64 (this.SuperHandle, selMobileDidChangeTotalCapacity_Handle, (int) nMobileID, capacity);
            }
        }
        
        /// <summary>
        /// The managed name differs from the selector. This sends "setTransferEnabled:", so it
        /// toggles the transfer setting on the native side, whatever "start copy" means to callers.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("setTransferEnabled:")]
        public virtual void ChangeStartCopyEnabled (bool bEnabled) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, selSetTransferEnabled_Handle, bEnabled);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetTransferEnabled_Handle, bEnabled);
            }
        }
        
        /// <summary>
        /// Both arguments are checked before any native string is created, so a null in either
        /// throws without allocating. The array passes by its existing handle. The phone name is a
        /// temporary that is released after the message returns and before the alert is returned.
        /// The result is the managed wrapper for whatever NSAlert pointer the native method hands
        /// back.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("clearDataAlert:withPhone:")]
        public virtual MonoMac.AppKit.NSAlert ClearDataAlert (MonoMac.Foundation.NSArray transferContents, string phoneName) {
            if (transferContents == null)
                throw new System.ArgumentNullException ("transferContents");
            if (phoneName == null)
                throw new System.ArgumentNullException ("phoneName");
            IntPtr ns_phoneName = MonoMac.Foundation.NSString.CreateNative (phoneName);
            MonoMac.AppKit.NSAlert ret;
            if (IsDirectBinding) {
                // Runtime.GetNSObject reuses an existing managed wrapper for the returned pointer,
                // or creates one. The alert is not run or released here; the caller decides what
                // to do with it.
                ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, selClearDataAlertWithPhone_Handle, transferContents.Handle, ns_phoneName));
            } else {
                ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selClearDataAlertWithPhone_Handle, transferContents.Handle, ns_phoneName));
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_phoneName);
            return ret;
        }
        
        /// <summary>
        /// A message with no arguments; the window to close is chosen by the native object.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("closeTransferWindow")]
        public virtual void CloseTransferWindow () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selCloseTransferWindowHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseTransferWindowHandle);
            }
        }
        
        /// <summary>
        /// A message with no arguments that pairs with the wipe-window openers further down,
        /// openConfirmWipeWindow and openWipeWindowforSE.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("closeWipeWindow")]
        public virtual void CloseWipeWindow () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selCloseWipeWindowHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseWipeWindowHandle);
            }
        }
        
        /// <summary>
        /// Unlike most string methods here, no null check precedes CreateNative, so category,
        /// action and label are handed to it as they are. A null value is sent as nil. The three
        /// temporary strings are released after the message, in the order they were created.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("collect:action:label:value:")]
        public virtual void collect (string category, string action, string label, MonoMac.Foundation.NSNumber value) {
            IntPtr ns_category = MonoMac.Foundation.NSString.CreateNative (category);
            IntPtr ns_action = MonoMac.Foundation.NSString.CreateNative (action);
            IntPtr ns_label = MonoMac.Foundation.NSString.CreateNative (label);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr (this.Handle, selCollectActionLabelValue_Handle, ns_category, ns_action, ns_label, value == null ? IntPtr.Zero : value.Handle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr (this.SuperHandle, selCollectActionLabelValue_Handle, ns_category, ns_action, ns_label, value == null ? IntPtr.Zero : value.Handle);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_category);
            MonoMac.Foundation.NSString.ReleaseNative (ns_action);
            MonoMac.Foundation.NSString.ReleaseNative (ns_label);
        }
        
        /// <summary>
        /// Passes the alert ID as its int value and returns the native NSAlert wrapped for managed
        /// use. The same TransferAlertID values are also accepted by CommonAlertWithString and
        /// runWAFLimitAlert.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("commonAlert:")]
        public virtual MonoMac.AppKit.NSAlert CommonAlert (TransferAlertID nAlertID) {
            if (IsDirectBinding) {
                return MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_int (this.Handle, selCommonAlert_Handle, (int) nAlertID));
            } else {
                return MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selCommonAlert_Handle, (int) nAlertID));
            }
        }
        
        /// <summary>
        /// Same as CommonAlert plus one string argument, which must be non-null. The temporary
        /// native string is released after the message returns but before the alert is returned, so
        /// the native side must have copied or retained it if the alert shows it.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("commonAlert:withString:")]
        public virtual MonoMac.AppKit.NSAlert CommonAlertWithString (TransferAlertID nAlertID, string aString) {
            if (aString == null)
                throw new System.ArgumentNullException ("aString");
            IntPtr ns_aString = MonoMac.Foundation.NSString.CreateNative (aString);
            MonoMac.AppKit.NSAlert ret;
            if (IsDirectBinding) {
                ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_int_IntPtr (this.Handle, selCommonAlertWithString_Handle, (int) nAlertID, ns_aString));
            } else {
                ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selCommonAlertWithString_Handle, (int) nAlertID, ns_aString));
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_aString);
            return ret;
        }
        
        /// <summary>
        /// Both names are checked before either native string is allocated. A null destination
        /// therefore cannot leave the source string unreleased. The strings are sent in
        /// source-then-destination order and released in the same order.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("confirmContentAlert:destinationPhone:")]
        public virtual MonoMac.AppKit.NSAlert ConfirmContentAlert (string sourcePhoneName, string destinationPhoneName) {
            if (sourcePhoneName == null)
                throw new System.ArgumentNullException ("sourcePhoneName");
            if (destinationPhoneName == null)
                throw new System.ArgumentNullException ("destinationPhoneName");
            IntPtr ns_sourcePhoneName = MonoMac.Foundation.NSString.CreateNative (sourcePhoneName);
            IntPtr ns_destinationPhoneName = MonoMac.Foundation.NSString.CreateNative (destinationPhoneName);
            MonoMac.AppKit.NSAlert ret;
            if (IsDirectBinding) {
                ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, selConfirmContentAlertDestinationPhone_Handle, ns_sourcePhoneName, ns_destinationPhoneName));
            } else {
                ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSAlert> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selConfirmContentAlertDestinationPhone_Handle, ns_sourcePhoneName, ns_destinationPhoneName));
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_sourcePhoneName);
            MonoMac.Foundation.NSString.ReleaseNative (ns_destinationPhoneName);
            return ret;
        }
        
        /// <summary>
        /// The operating-system type is cast to int. The int result is the native method's return
        /// value, passed back without interpretation.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("connectFailReasonAlert:")]
        public virtual int ConnectFailReasonAlert (MobileSystemType nType) {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.int_objc_msgSend_int (this.Handle, selConnectFailReasonAlert_Handle, (int) nType);
            } else {
                return Transface_Main.Messaging.int_objc_msgSendSuper_int (this.SuperHandle, selConnectFailReasonAlert_Handle, (int) nType);
            }
        }
        
        /// <summary>
        /// Reports a single success flag to the native side and expects nothing back.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("decryptBackupFileResult:")]
        public virtual void decryptBackupFileResult (bool success) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, selDecryptBackupFileResult_Handle, success);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDecryptBackupFileResult_Handle, success);
            }
        }
        
        /// <summary>
        /// Exported as "deviceDisConnect". The "ForSE" suffix exists only in the C# name and is not
        /// part of what the native side sees.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("deviceDisConnect")]
        public virtual void deviceDisConnectForSE () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selDeviceDisConnectHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selDeviceDisConnectHandle);
            }
        }
        
        /// <summary>
        /// Sends one bool under the "displayChildItem:" selector. Nothing is returned.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("displayChildItem:")]
        public virtual void DisplayChildItem (bool flag) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_bool (this.Handle, selDisplayChildItem_Handle, flag);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDisplayChildItem_Handle, flag);
            }
        }
        
        /// <summary>
        /// The mode is sent as a raw int, not an enum, so callers must use the numbers the native
        /// side expects. The returned window is wrapped but, unlike the window properties, not
        /// stored in a field of this class.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("displayiOSRecoveryModeView:")]
        public virtual MonoMac.AppKit.NSWindow displayiOSRecoveryModeView (int mode) {
            if (IsDirectBinding) {
                return MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend_int (this.Handle, selDisplayiOSRecoveryModeView_Handle, mode));
            } else {
                return MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selDisplayiOSRecoveryModeView_Handle, mode));
            }
        }
        
        /// <summary>
        /// Both strings are required and both become temporary native strings that are released
        /// after the message returns. Nothing is returned, so any outcome has to reach the caller
        /// some other way.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("getBlackBerryPasswordWithAccount:withPIN:")]
        public virtual void getBlackBerryPasswordWithAccount (string account, string strPIN) {
            if (account == null)
                throw new System.ArgumentNullException ("account");
            if (strPIN == null)
                throw new System.ArgumentNullException ("strPIN");
            IntPtr ns_account = MonoMac.Foundation.NSString.CreateNative (account);
            IntPtr ns_strPIN = MonoMac.Foundation.NSString.CreateNative (strPIN);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selGetBlackBerryPasswordWithAccountWithPIN_Handle, ns_account, ns_strPIN);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selGetBlackBerryPasswordWithAccountWithPIN_Handle, ns_account, ns_strPIN);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_account);
            MonoMac.Foundation.NSString.ReleaseNative (ns_strPIN);
        }
        
        /// <summary>
        /// A message with no arguments that pairs with ShowAboutPanel.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("hideAboutPanel")]
        public virtual void HideAboutPanel () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selHideAboutPanelHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selHideAboutPanelHandle);
            }
        }
        
        /// <summary>
        /// Both 64-bit values pass through raw, and no ratio is computed here. For example,
        /// progress 512 with size 2048 arrives as those two numbers, not as 0.25.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("iCloudDownloadProgress:size:")]
        public virtual void iCloudDownloadProgress (long progress, long size) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_Int64_Int64 (this.Handle, selICloudDownloadProgressSize_Handle, progress, size);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_Int64_Int64 (this.SuperHandle, selICloudDownloadProgressSize_Handle, progress, size);
            }
        }
        
        /// <summary>
        /// The DownloadBackupResult value is sent as its underlying int.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("iCloudDownloadResult:")]
        public virtual void iCloudDownloadResult (DownloadBackupResult result) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selICloudDownloadResult_Handle, (int) result);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selICloudDownloadResult_Handle, (int) result);
            }
        }
        
        /// <summary>
        /// The LogoinAuthResult value is sent as its underlying int, using the same single-int send
        /// as iCloudDownloadResult.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("iCloudLoginResult:")]
        public virtual void iCloudLoginResult (LogoinAuthResult result) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selICloudLoginResult_Handle, (int) result);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selICloudLoginResult_Handle, (int) result);
            }
        }
        
        /// <summary>
        /// A null productLogPaths is sent as nil. userEmail has no null check and goes straight to
        /// CreateNative. The temporary string is released after the message returns.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("initializeFeedback:userEmail:")]
        public virtual void InitializeFeedback (MonoMac.Foundation.NSArray productLogPaths, string userEmail) {
            IntPtr ns_userEmail = MonoMac.Foundation.NSString.CreateNative (userEmail);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selInitializeFeedbackUserEmail_Handle, productLogPaths == null ? IntPtr.Zero : productLogPaths.Handle, ns_userEmail);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selInitializeFeedbackUserEmail_Handle, productLogPaths == null ? IntPtr.Zero : productLogPaths.Handle, ns_userEmail);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_userEmail);
        }
        
        /// <summary>
        /// A null contacts array becomes nil rather than an exception. A non-null array passes by
        /// its handle without being copied.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("initializeTrialLimit:")]
        public virtual void InitializeTrialLimit (MonoMac.Foundation.NSArray contacts) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, selInitializeTrialLimit_Handle, contacts == null ? IntPtr.Zero : contacts.Handle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selInitializeTrialLimit_Handle, contacts == null ? IntPtr.Zero : contacts.Handle);
            }
        }
        
        /// <summary>
        /// Returns the bool answer of the native "isAuth" method. Nothing is cached, so each call
        /// asks again.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("isAuth")]
        public virtual bool isAuth () {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.bool_objc_msgSend (this.Handle, selIsAuthHandle);
            } else {
                return Transface_Main.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsAuthHandle);
            }
        }
        
        /// <summary>
        /// Like isAuth, this asks the native object on every call and returns its bool unchanged.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("isLogin")]
        public virtual bool isLogin () {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.bool_objc_msgSend (this.Handle, selIsLoginHandle);
            } else {
                return Transface_Main.Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsLoginHandle);
            }
        }
        
        /// <summary>
        /// NSString.FromHandle copies the returned native string into a managed string. This
        /// wrapper does not own the native string, so nothing is released here.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("memberEmail")]
        public virtual string memberEmail () {
            if (IsDirectBinding) {
                return MonoMac.Foundation.NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selMemberEmailHandle));
            } else {
                return MonoMac.Foundation.NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMemberEmailHandle));
            }
        }
        
        /// <summary>
        /// Sends the transfer mode and the restore mode as two ints, in that order.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("modeChanged:restore:")]
        public virtual void modeChanged (TransMode modeType, RestoreMode restoreType) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selModeChangedRestore_Handle, (int) modeType, (int) restoreType);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selModeChangedRestore_Handle, (int) modeType, (int) restoreType);
            }
        }
        
        /// <summary>
        /// A message with no arguments. Any confirmation result is left to the native side, because
        /// this method returns nothing.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("openConfirmWipeWindow")]
        public virtual void openConfirmWipeWindow () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selOpenConfirmWipeWindowHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenConfirmWipeWindowHandle);
            }
        }
        
        /// <summary>
        /// Opens the restore window through the native object and returns its int result unchanged.
        /// Meaning is defined by the native side, not here.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("openRestoreWindow")]
        public virtual int openRestoreWindow () {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.int_objc_msgSend (this.Handle, selOpenRestoreWindowHandle);
            } else {
                return Transface_Main.Messaging.int_objc_msgSendSuper (this.SuperHandle, selOpenRestoreWindowHandle);
            }
        }
        
        /// <summary>
        /// The managed name's casing ("forSE") differs from the selector ("ForSE"). Only the Export
        /// string matters to the native side.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("openWipeWindowForSE")]
        public virtual void openWipeWindowforSE () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selOpenWipeWindowForSEHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenWipeWindowForSEHandle);
            }
        }
        
        /// <summary>
        /// fileinfos is required and throws ArgumentNullException when null. The result enum is
        /// cast to int and sent ahead of the array handle.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("ParseiCloudBackupInfoResult:Fileinfos:")]
        public virtual void ParseiCloudBackupInfoResult (ParseBackupInfoResult result, MonoMac.Foundation.NSArray fileinfos) {
            if (fileinfos == null)
                throw new System.ArgumentNullException ("fileinfos");
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selParseiCloudBackupInfoResultFileinfos_Handle, (int) result, fileinfos.Handle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selParseiCloudBackupInfoResultFileinfos_Handle, (int) result, fileinfos.Handle);
            }
        }
        
        /// <summary>
        /// Asks the native object for a password string and copies it into a managed string with
        /// FromHandle. The native string is not released here.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("passWordFromiOSBackupEncryWindow")]
        public virtual string PassWordFromiOSBackupEncryWindow () {
            if (IsDirectBinding) {
                return MonoMac.Foundation.NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selPassWordFromiOSBackupEncryWindowHandle));
            } else {
                return MonoMac.Foundation.NSString.FromHandle (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPassWordFromiOSBackupEncryWindowHandle));
            }
        }
        
        /// <summary>
        /// Wraps whatever NSThread pointer the native method returns. The thread object is not
        /// started, retained or stored by this class.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("registVerifyThread")]
        public virtual MonoMac.Foundation.NSThread RegistVerifyThread () {
            if (IsDirectBinding) {
                return MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.Foundation.NSThread> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selRegistVerifyThreadHandle));
            } else {
                return MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.Foundation.NSThread> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegistVerifyThreadHandle));
            }
        }
        
        /// <summary>
        /// Takes the same TransferAlertID values as CommonAlert but returns no alert object. The
        /// native side handles whatever it shows.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("runWAFLimitAlert:")]
        public virtual void runWAFLimitAlert (TransferAlertID nAlertID) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selRunWAFLimitAlert_Handle, (int) nAlertID);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selRunWAFLimitAlert_Handle, (int) nAlertID);
            }
        }
        
        /// <summary>
        /// This and the three methods after it identify the content by its TransferContent int
        /// value, the same key AddTransferGroup uses. Here the value is sent with a checked flag.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("content:didChangeCheckState:")]
        public virtual void SetContentChecked (TransferContent nContent, bool bChecked) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_bool (this.Handle, selContentDidChangeCheckState_Handle, (int) nContent, bChecked);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selContentDidChangeCheckState_Handle, (int) nContent, bChecked);
            }
        }
        
        /// <summary>
        /// Sends the content key with an enabled flag, as two arguments for the
        /// "content:didChangeEnable:" selector.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("content:didChangeEnable:")]
        public virtual void SetContentEnable (TransferContent nContent, bool bEnable) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_bool (this.Handle, selContentDidChangeEnable_Handle, (int) nContent, bEnable);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selContentDidChangeEnable_Handle, (int) nContent, bEnable);
            }
        }
        
        /// <summary>
        /// Sends the content key and an item count as two ints. The count is not checked, so zero
        /// or negative values pass through.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("content:didChangeItemCount:")]
        public virtual void SetContentItemCount (TransferContent nContent, int nItemCount) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selContentDidChangeItemCount_Handle, (int) nContent, nItemCount);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selContentDidChangeItemCount_Handle, (int) nContent, nItemCount);
            }
        }
        
        /// <summary>
        /// Both the content key and its state are cast to int before sending.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("content:didChangeState:")]
        public virtual void SetContentState (TransferContent nContent, TransferContentState nState) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selContentDidChangeState_Handle, (int) nContent, (int) nState);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selContentDidChangeState_Handle, (int) nContent, (int) nState);
            }
        }
        
        /// <summary>
        /// Sends an absolute finished count for the group. For example, calling it with 3 after 2
        /// sets 3; it does not add. AddGroupFinishItemCount is the variant that sends only the
        /// group ID.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("group:didChangeFinishItemCount:")]
        public virtual void SetGroupFinishItemCount (int nGroupID, int nFinishedItemCount) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selGroupDidChangeFinishItemCount_Handle, nGroupID, nFinishedItemCount);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selGroupDidChangeFinishItemCount_Handle, nGroupID, nFinishedItemCount);
            }
        }
        
        /// <summary>
        /// Sends the group ID chosen in AddTransferGroup together with the new group state as an
        /// int.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("group:didChangeState:")]
        public virtual void SetGroupState (int nGroupID, TransferGroupState nState) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selGroupDidChangeState_Handle, nGroupID, (int) nState);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selGroupDidChangeState_Handle, nGroupID, (int) nState);
            }
        }
        
        /// <summary>
        /// The size is a preformatted string, not a number. It must be non-null, and it is sent as
        /// a temporary native string that is released afterwards.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("setiTunesMusicSelectSize:")]
        public virtual void SetiTunesMusicSelectSize (string size) {
            if (size == null)
                throw new System.ArgumentNullException ("size");
            IntPtr ns_size = MonoMac.Foundation.NSString.CreateNative (size);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetiTunesMusicSelectSize_Handle, ns_size);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetiTunesMusicSelectSize_Handle, ns_size);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_size);
        }
        
        /// <summary>
        /// The data array is required and passes by its existing handle, so later changes to a
        /// mutable array would be visible to the native side if it keeps the pointer.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("setRestoreData:")]
        public virtual void SetRestoreData (MonoMac.Foundation.NSArray data) {
            if (data == null)
                throw new System.ArgumentNullException ("data");
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetRestoreData_Handle, data.Handle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetRestoreData_Handle, data.Handle);
            }
        }
        
        /// <summary>
        /// One of two ways to report a task failure: this one sends a known error code as an int,
        /// and SetTaskFailErrorDescription sends free text. Both use the task ID from
        /// AddTransferTask.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("task:didFailWithErrorCode:")]
        public virtual void SetTaskFailErrorCode (int nTaskID, KnowedTaskErrorCode nErrorCode) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selTaskDidFailWithErrorCode_Handle, nTaskID, (int) nErrorCode);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selTaskDidFailWithErrorCode_Handle, nTaskID, (int) nErrorCode);
            }
        }
        
        /// <summary>
        /// Sends the failure as text. The description is required, and it is released as a native
        /// string once the message returns.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("task:didFailWithErrorDescription:")]
        public virtual void SetTaskFailErrorDescription (int nTaskID, string errorDescription) {
            if (errorDescription == null)
                throw new System.ArgumentNullException ("errorDescription");
            IntPtr ns_errorDescription = MonoMac.Foundation.NSString.CreateNative (errorDescription);
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selTaskDidFailWithErrorDescription_Handle, nTaskID, ns_errorDescription);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selTaskDidFailWithErrorDescription_Handle, nTaskID, ns_errorDescription);
            }
            MonoMac.Foundation.NSString.ReleaseNative (ns_errorDescription);
        }
        
        /// <summary>
        /// Per-task progress as a float, keyed by the task ID. SetTransferProgress carries the
        /// progress for the whole transfer instead.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("task:didChangeTransferProgress:")]
        public virtual void SetTaskProgress (int nTaskID, float fProgress) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_float (this.Handle, selTaskDidChangeTransferProgress_Handle, nTaskID, fProgress);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, selTaskDidChangeTransferProgress_Handle, nTaskID, fProgress);
            }
        }
        
        /// <summary>
        /// Sends the task ID and the task state cast to int.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("task:didChangeState:")]
        public virtual void SetTaskState (int nTaskID, TransferTaskState nState) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int (this.Handle, selTaskDidChangeState_Handle, nTaskID, (int) nState);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selTaskDidChangeState_Handle, nTaskID, (int) nState);
            }
        }
        
        /// <summary>
        /// Sets the state of the whole transfer rather than of one task or group. The enum is sent
        /// as an int.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("transferStateDidChanged:")]
        public virtual void SetTranferState (TransferState nState) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selTransferStateDidChanged_Handle, (int) nState);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selTransferStateDidChanged_Handle, (int) nState);
            }
        }
        
        /// <summary>
        /// Sends the overall progress float unchanged. No range is enforced here.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("transferProgressDidChanged:")]
        public virtual void SetTransferProgress (float fProgress) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_float (this.Handle, selTransferProgressDidChanged_Handle, fProgress);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_float (this.SuperHandle, selTransferProgressDidChanged_Handle, fProgress);
            }
        }
        
        /// <summary>
        /// A message with no arguments that pairs with HideAboutPanel.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("showAboutPanel")]
        public virtual void ShowAboutPanel () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selShowAboutPanelHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowAboutPanelHandle);
            }
        }
        
        /// <summary>
        /// A message with no arguments that returns nothing.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("showBlackBerryGuide")]
        public virtual void showBlackBerryGuide () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selShowBlackBerryGuideHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowBlackBerryGuideHandle);
            }
        }
        
        /// <summary>
        /// Signals the start after the fact. TransferWillStart is the earlier notice, and it also
        /// carries the mode.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("transferDidStart")]
        public virtual void TransferDidStart () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selTransferDidStartHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selTransferDidStartHandle);
            }
        }
        
        /// <summary>
        /// Returns the native int unchanged. Callers decide how to treat zero or negative values.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("transferLimitTimes")]
        public virtual int TransferLimitTimes () {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.int_objc_msgSend (this.Handle, selTransferLimitTimesHandle);
            } else {
                return Transface_Main.Messaging.int_objc_msgSendSuper (this.SuperHandle, selTransferLimitTimesHandle);
            }
        }
        
        /// <summary>
        /// The managed parameter names differ from the selector parts: cate fills the first slot,
        /// status fills "status:", value fills "progress:", and nTaskID fills "taskID:". All four
        /// are sent as ints in that order.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("transferTaskForSE:status:progress:taskID:")]
        public virtual void transferTaskForSE (int cate, WipeStatus status, int value, int nTaskID) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int_int_int_int (this.Handle, selTransferTaskForSEStatusProgressTaskID_Handle, cate, (int) status, value, nTaskID);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int_int_int_int (this.SuperHandle, selTransferTaskForSEStatusProgressTaskID_Handle, cate, (int) status, value, nTaskID);
            }
        }
        
        /// <summary>
        /// Sends the TransMode value as an int before a transfer begins.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("transferWillStart:")]
        public virtual void TransferWillStart (TransMode mode) {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend_int (this.Handle, selTransferWillStart_Handle, (int) mode);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selTransferWillStart_Handle, (int) mode);
            }
        }
        
        /// <summary>
        /// Exported as "trialLimitWindowReturnStatus" and returns that native int without
        /// interpretation.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("trialLimitWindowReturnStatus")]
        public virtual int TrialLimitWindowStatusCode () {
            if (IsDirectBinding) {
                return Transface_Main.Messaging.int_objc_msgSend (this.Handle, selTrialLimitWindowReturnStatusHandle);
            } else {
                return Transface_Main.Messaging.int_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindowReturnStatusHandle);
            }
        }
        
        /// <summary>
        /// Exported as "wipeDeviceWillRestart". As with deviceDisConnectForSE, the "ForSE" suffix
        /// appears only in the managed name.
        /// </summary>
        [MonoMac.Foundation.ExportAttribute ("wipeDeviceWillRestart")]
        public virtual void wipeDeviceWillRestartForSE () {
            if (IsDirectBinding) {
                Transface_Main.Messaging.void_objc_msgSend (this.Handle, selWipeDeviceWillRestartHandle);
            } else {
                Transface_Main.Messaging.void_objc_msgSendSuper (this.SuperHandle, selWipeDeviceWillRestartHandle);
            }
        }
        
        /// <summary>
        /// This getter and the other window getters fetch the window from the native side on every
        /// read. The result is stored in its field only to keep the managed wrapper alive, and it
        /// is not reused for later reads.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow AndroidAuthorizeTipWindow {
            [MonoMac.Foundation.ExportAttribute ("androidAuthorizeTipWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidAuthorizeTipWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidAuthorizeTipWindowHandle));
                }
                // Overwrites the previous reference, so only the window from the latest read is
                // held. A null result clears the field.
                __mt_AndroidAuthorizeTipWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// Fetched on every read, with the latest result kept in
        /// __mt_AndroidRecommendationWindow_var.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow AndroidRecommendationWindow {
            [MonoMac.Foundation.ExportAttribute ("androidRecommendationWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidRecommendationWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidRecommendationWindowHandle));
                }
                __mt_AndroidRecommendationWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// Uses the same fetch-then-store pattern. A nil native result becomes null and is stored
        /// as null.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow AndroidReconnectTipWindow {
            [MonoMac.Foundation.ExportAttribute ("androidReconnectTipWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidReconnectTipWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidReconnectTipWindowHandle));
                }
                __mt_AndroidReconnectTipWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// This property has a setter and no getter. Null throws ArgumentNullException, so the
        /// delegate cannot be cleared through this setter.
        /// </summary>
        public virtual TransfaceDataCollectDelegate CollectDelegate {
            [MonoMac.Foundation.ExportAttribute ("setCollectDelegate:")]
            set {
                if (value == null)
                    throw new System.ArgumentNullException ("value");
                if (IsDirectBinding) {
                    Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetCollectDelegate_Handle, value.Handle);
                } else {
                    Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetCollectDelegate_Handle, value.Handle);
                }
                // The delegate is stored only after the message has been sent, so the managed
                // delegate stays reachable from this object.
                __mt_CollectDelegate_var = value;
            }
        }
        
        /// <summary>
        /// Each read asks the native side for the connect window, then keeps the wrapper in
        /// __mt_ConnectWindow_var.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow ConnectWindow {
            [MonoMac.Foundation.ExportAttribute ("connectWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selConnectWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selConnectWindowHandle));
                }
                __mt_ConnectWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// This property has a setter and no getter, and it rejects null like CollectDelegate. The
        /// handle is sent before the managed reference is stored.
        /// </summary>
        public virtual TransfaceDelegate Delegate {
            [MonoMac.Foundation.ExportAttribute ("setDelegate:")]
            set {
                if (value == null)
                    throw new System.ArgumentNullException ("value");
                if (IsDirectBinding) {
                    Transface_Main.Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
                } else {
                    Transface_Main.Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
                }
                // Holding the delegate here ties its managed lifetime to this Transface instance
                // until Dispose clears the field.
                __mt_Delegate_var = value;
            }
        }
        
        /// <summary>
        /// Fetched fresh on each read. InitializeFeedback is the method that sends the log paths
        /// and email.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow FeedbackWindow {
            [MonoMac.Foundation.ExportAttribute ("feedbackWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selFeedbackWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFeedbackWindowHandle));
                }
                __mt_FeedbackWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// The getter sends the capitalized "InstallDeamonWindow" selector, and the managed
        /// property keeps the same spelling.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow InstallDeamonWindow {
            [MonoMac.Foundation.ExportAttribute ("InstallDeamonWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selInstallDeamonWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selInstallDeamonWindowHandle));
                }
                __mt_InstallDeamonWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// The managed name starts with "iOS" while the selector is "iosRecommendationWindow". Only
        /// the selector case matters to the native side.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow iOSRecommendationWindow {
            [MonoMac.Foundation.ExportAttribute ("iosRecommendationWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selIosRecommendationWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selIosRecommendationWindowHandle));
                }
                __mt_iOSRecommendationWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// Fetched on every read, and the wrapper is kept in __mt_LGPTPWindow_var.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow LGPTPWindow {
            [MonoMac.Foundation.ExportAttribute ("LGPTPWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selLGPTPWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLGPTPWindowHandle));
                }
                __mt_LGPTPWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// Returns the current transfer window from the native side. CloseTransferWindow closes it
        /// through a separate message and does not touch the field.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow TransferWindow {
            [MonoMac.Foundation.ExportAttribute ("transferWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selTransferWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTransferWindowHandle));
                }
                __mt_TransferWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// Fetched fresh each time. The window's outcome is read separately through
        /// TrialLimitWindowStatusCode.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow TrialLimitWindow {
            [MonoMac.Foundation.ExportAttribute ("trialLimitWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selTrialLimitWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindowHandle));
                }
                __mt_TrialLimitWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// The managed name uses "USB" while the selector uses "usb". The returned wrapper is
        /// stored like the other windows.
        /// </summary>
        public virtual MonoMac.AppKit.NSWindow USBDebugTipWindow {
            [MonoMac.Foundation.ExportAttribute ("usbDebugTipWindow")]
            get {
                MonoMac.AppKit.NSWindow ret;
                if (IsDirectBinding) {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSend (this.Handle, selUsbDebugTipWindowHandle));
                } else {
                    ret = MonoMac.ObjCRuntime.Runtime.GetNSObject<MonoMac.AppKit.NSWindow> (Transface_Main.Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUsbDebugTipWindowHandle));
                }
                __mt_USBDebugTipWindow_var = ret;
                return ret;
            }
        }
        
        /// <summary>
        /// base.Dispose runs first and may release the native object. Only when Handle is zero
        /// afterwards are the thirteen stored references dropped, which lets the windows and
        /// delegates be collected. If Handle is still set, the references are kept.
        /// </summary>
        protected override void Dispose (bool disposing) {
            base.Dispose (disposing);
            if (this.Handle == IntPtr.Zero) {
                __mt_AndroidAuthorizeTipWindow_var = null;
                __mt_AndroidRecommendationWindow_var = null;
                __mt_AndroidReconnectTipWindow_var = null;
                __mt_CollectDelegate_var = null;
                __mt_ConnectWindow_var = null;
                __mt_Delegate_var = null;
                __mt_FeedbackWindow_var = null;
                __mt_InstallDeamonWindow_var = null;
                __mt_iOSRecommendationWindow_var = null;
                __mt_LGPTPWindow_var = null;
                __mt_TransferWindow_var = null;
                __mt_TrialLimitWindow_var = null;
                __mt_USBDebugTipWindow_var = null;
            }
        }
    }
}
