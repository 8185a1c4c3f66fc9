/*
 * Exposes the native Objective-C class Transface to managed code. Each method or property sends
 * exactly one Objective-C message, using a selector handle that is resolved once per type, and
 * converts the arguments and the result between managed and native forms. The constructor sets
 * IsDirectBinding once, and every later call uses it to choose between sending to this object and
 * sending to its native superclass. Window and delegate properties store their last managed object
 * in private fields, which keeps those objects reachable from this instance until Dispose finds
 * the native handle gone and clears them. An instance must come from a constructor that sets a
 * handle before any message is sent.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using System.CodeDom.Compiler;

namespace A {
	/// <summary>
	/// Passing true registers this type as a wrapper for an Objective-C class that already exists
	/// natively. The managed type does not define a new class, so the native Transface class must
	/// be loaded when the class handle is looked up.
	/// </summary>
	[Register("Transface", true)]
	public class Transface : NSObject {
		/// <summary>
		/// Looked up by name once, when the type is initialized. ClassHandle hands it to the
		/// NSObject base, so allocation and superclass dispatch use the native Transface class.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("Transface");

		/// <summary>
		/// These thirteen fields have type object, and this class only writes them. Storing the
		/// last window returned by a getter, or the last delegate given to a setter, keeps that
		/// managed object reachable for as long as this instance lives, whatever ownership the
		/// native side takes.
		/// </summary>
		object __mt_AndroidAuthorizeTipWindow_var;
		object __mt_AndroidRecommendationWindow_var;
		object __mt_AndroidReconnectTipWindow_var;
		/// <summary>
		/// Written only by the CollectDelegate setter. The property has no getter, so this
		/// reference exists only to keep the assigned delegate alive.
		/// </summary>
		object __mt_CollectDelegate_var;
		object __mt_ConnectWindow_var;
		/// <summary>
		/// Written only by the Delegate setter, and for the same reason as the CollectDelegate
		/// field above.
		/// </summary>
		object __mt_Delegate_var;
		object __mt_FeedbackWindow_var;
		object __mt_InstallDeamonWindow_var;
		object __mt_iOSRecommendationWindow_var;
		object __mt_LGPTPWindow_var;
		object __mt_TransferWindow_var;
		object __mt_TrialLimitWindow_var;
		object __mt_USBDebugTipWindow_var;

		/// <summary>
		/// The NSObject base uses this handle to find the native class for allocation and for calls
		/// through SuperHandle.
		/// </summary>
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}

		/// <summary>
		/// The default constructor creates a new native instance by sending init.
		/// </summary>
		[Export ("init")]
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public Transface () : base (NSObjectFlag.Empty)
		{
			// This is true only when the runtime type is declared in the binding assembly. For
			// example, a subclass MyFace : Transface declared in an application assembly makes the
			// two assemblies differ, so IsDirectBinding is false and every message from this
			// object goes through SuperHandle.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
			if (IsDirectBinding) {
				// InitializeHandle stores the pointer that init returns as this object's Handle.
				// Every later message depends on that pointer.
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			} else {
				// A managed subclass has its own native class, and sending to it could reach the
				// subclass's overriding export. Sending to super runs Transface's native init.
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public Transface (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			// Any creation from an NSCoder, for example while unarchiving, stops here with
			// InvalidOperationException, before any native object is made.
			throw new InvalidOperationException ("Initialization from a coder is not supported.");
		}

		/// <summary>
		/// For subclasses that create their native object themselves. This constructor sends no
		/// init and sets no handle. It only records the binding mode.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public Transface (NSObjectFlag t) : base (t)
		{
			// Computed the same way as in the default constructor. Calls made later through this
			// object depend on it.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Wraps a native Transface pointer that already exists. Runtime.GetNSObject uses
		/// constructors of this form when it meets a native object that has no managed wrapper yet.
		/// </summary>
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public Transface (IntPtr handle) : base (handle)
		{
			// Without this line, a wrapper around an existing pointer would keep the default value
			// of IsDirectBinding, and every method would pick its dispatch branch from that value.
			IsDirectBinding = GetType ().Assembly == Messaging.this_assembly;
		}

		/// <summary>
		/// Each selector handle is resolved once, when the type is initialized, and is passed
		/// unchanged on every call. The string must match the native selector exactly, colons
		/// included.
		/// </summary>
		static readonly IntPtr selAddGroupFinishItemCount_Handle = Selector.GetHandle ("addGroupFinishItemCount:");
		
		[Export ("addGroupFinishItemCount:")]
		public virtual void AddGroupFinishItemCount (int count)
		{
			// Every method below uses this branch. A direct binding sends to Handle, and a
			// subclass sends to SuperHandle so the native Transface implementation runs.
			if (IsDirectBinding) {
				// The count goes straight through as an int. Negative or zero values are not
				// checked here.
				Messaging.void_objc_msgSend_int (this.Handle, selAddGroupFinishItemCount_Handle, count);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selAddGroupFinishItemCount_Handle, count);
			}
		}
		static readonly IntPtr selAddTransferGroup_forContent_itemCount_Handle = Selector.GetHandle ("addTransferGroup:forContent:itemCount:");
		
		[Export ("addTransferGroup:forContent:itemCount:")]
		public virtual void AddTransferGroup (int groupID, TransferContent content, int count)
		{
			// The managed order groupID, content, count matches the selector's argument order. All
			// three are ints, so swapping two of them would still compile.
			if (IsDirectBinding) {
				// TransferContent goes over as its underlying int. An undefined value such as
				// (TransferContent)99 is forwarded unchanged.
				Messaging.void_objc_msgSend_int_int_int (this.Handle, selAddTransferGroup_forContent_itemCount_Handle, groupID, (int) content, count);
			} else {
				Messaging.void_objc_msgSendSuper_int_int_int (this.SuperHandle, selAddTransferGroup_forContent_itemCount_Handle, groupID, (int) content, count);
			}
		}
		static readonly IntPtr selAddTransferTask_title_inGroup_Handle = Selector.GetHandle ("addTransferTask:title:inGroup:");
		
		[Export ("addTransferTask:title:inGroup:")]
		public virtual void AddTransferTask (int taskID, string title, int groupID)
		{
			// The null check runs before any native string exists, so throwing here leaves nothing
			// to release.
			if (title == null)
				throw new ArgumentNullException ("title");
			// CreateNative makes a temporary native NSString. It is released after the message
			// returns, so the native side must copy or retain the title if it needs it later.
			IntPtr arg_title = NSString.CreateNative (title);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_IntPtr_int (this.Handle, selAddTransferTask_title_inGroup_Handle, taskID, arg_title, groupID);
			} else {
				Messaging.void_objc_msgSendSuper_int_IntPtr_int (this.SuperHandle, selAddTransferTask_title_inGroup_Handle, taskID, arg_title, groupID);
			}
			// If this release were skipped, each call would leave one native string behind.
			NSString.ReleaseNative (arg_title);
		}
		static readonly IntPtr selAuthStatus_Handle = Selector.GetHandle ("authStatus:");
		
		[Export ("authStatus:")]
		public virtual int AuthStatus (NSString nickname)
		{
			// A null nickname is sent as nil rather than throwing, unlike the string parameters
			// elsewhere. The native int result is returned without any interpretation.
			if (IsDirectBinding) {
				return Messaging.int_objc_msgSend_IntPtr (this.Handle, selAuthStatus_Handle, nickname == null ? IntPtr.Zero : nickname.Handle);
			} else {
				return Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selAuthStatus_Handle, nickname == null ? IntPtr.Zero : nickname.Handle);
			}
		}
		static readonly IntPtr selAuthWithDeviceid_Handle = Selector.GetHandle ("authWithDeviceid:");
		
		[Export ("authWithDeviceid:")]
		public virtual int AuthWithDeviceid (NSString deviceid)
		{
			if (IsDirectBinding) {
				// deviceid follows the same rule as nickname above: null becomes nil, and the
				// returned int is passed through unchanged.
				return Messaging.int_objc_msgSend_IntPtr (this.Handle, selAuthWithDeviceid_Handle, deviceid == null ? IntPtr.Zero : deviceid.Handle);
			} else {
				return Messaging.int_objc_msgSendSuper_IntPtr (this.SuperHandle, selAuthWithDeviceid_Handle, deviceid == null ? IntPtr.Zero : deviceid.Handle);
			}
		}
		static readonly IntPtr selBB10PasswordValidOrBackupDecryptDidFinished_passwordIsValid_key_Handle = Selector.GetHandle ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:");
		
		[Export ("BB10PasswordValidOrBackupDecryptDidFinished:passwordIsValid:key:")]
		public virtual void BB10PasswordValidOrBackupDecryptDidFinished (int taskID, bool valid, string key)
		{
			// A null key throws before conversion, so no native string is created.
			if (key == null)
				throw new ArgumentNullException ("key");
			IntPtr arg_key = NSString.CreateNative (key);
			if (IsDirectBinding) {
				// taskID, valid and key are passed in the selector's order, with valid as an
				// Objective-C BOOL.
				Messaging.void_objc_msgSend_int_bool_IntPtr (this.Handle, selBB10PasswordValidOrBackupDecryptDidFinished_passwordIsValid_key_Handle, taskID, valid, arg_key);
			} else {
				Messaging.void_objc_msgSendSuper_int_bool_IntPtr (this.SuperHandle, selBB10PasswordValidOrBackupDecryptDidFinished_passwordIsValid_key_Handle, taskID, valid, arg_key);
			}
			// Released only after the message returns, so the native method sees a live string for
			// the whole call.
			NSString.ReleaseNative (arg_key);
		}
		static readonly IntPtr selDestionationDidChangeClearState_Handle = Selector.GetHandle ("destionationDidChangeClearState:");
		
		[Export ("destionationDidChangeClearState:")]
		public virtual void DestionationDidChangeClearState (bool bClear)
		{
			if (IsDirectBinding) {
				// Sends bClear as a BOOL, with no other processing.
				Messaging.void_objc_msgSend_bool (this.Handle, selDestionationDidChangeClearState_Handle, bClear);
			} else {
				Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDestionationDidChangeClearState_Handle, bClear);
			}
		}
		static readonly IntPtr selSetFlipEnabled_Handle = Selector.GetHandle ("setFlipEnabled:");
		
		[Export ("setFlipEnabled:")]
		public virtual void SetFlipEnabled (bool flag)
		{
			// This is a plain method sending setFlipEnabled:, not a property setter. No managed
			// state records the flag.
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_bool (this.Handle, selSetFlipEnabled_Handle, flag);
			} else {
				Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetFlipEnabled_Handle, flag);
			}
		}
		static readonly IntPtr selMobileDidChangeConnectCount_Handle = Selector.GetHandle ("mobileDidChangeConnectCount:");
		
		[Export ("mobileDidChangeConnectCount:")]
		public virtual void MobileDidChangeConnectCount (int count)
		{
			if (IsDirectBinding) {
				// The count is forwarded as is.
				Messaging.void_objc_msgSend_int (this.Handle, selMobileDidChangeConnectCount_Handle, count);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selMobileDidChangeConnectCount_Handle, count);
			}
		}
		static readonly IntPtr selMobile_didChangeConnectProgress_Handle = Selector.GetHandle ("mobile:didChangeConnectProgress:");
		
		[Export ("mobile:didChangeConnectProgress:")]
		public virtual void MobileDidChangeConnectProgress (MobileType mobile, float progress)
		{
			if (IsDirectBinding) {
				// MobileType goes over as an int. progress is a float with no range check, so a
				// value such as 1.5 is forwarded unchanged.
				Messaging.void_objc_msgSend_int_float (this.Handle, selMobile_didChangeConnectProgress_Handle, (int) mobile, progress);
			} else {
				Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, selMobile_didChangeConnectProgress_Handle, (int) mobile, progress);
			}
		}
		static readonly IntPtr selMobile_didChangeIcon_Handle = Selector.GetHandle ("mobile:didChangeIcon:");
		
		[Export ("mobile:didChangeIcon:")]
		public virtual void MobileDidChangeIcon (MobileType mobile, NSImage icon)
		{
			// A null icon throws. The icon's own Handle is passed directly, so no temporary is
			// created and nothing needs releasing afterward.
			if (icon == null)
				throw new ArgumentNullException ("icon");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selMobile_didChangeIcon_Handle, (int) mobile, icon.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selMobile_didChangeIcon_Handle, (int) mobile, icon.Handle);
			}
		}
		static readonly IntPtr selMobile_didInstallDeamon_Handle = Selector.GetHandle ("mobile:didInstallDeamon:");
		
		[Export ("mobile:didInstallDeamon:")]
		public virtual void MobileDidInstallDeamon (MobileType mobile, bool status)
		{
			if (IsDirectBinding) {
				// status is passed as a BOOL alongside the int value of the mobile.
				Messaging.void_objc_msgSend_int_bool (this.Handle, selMobile_didInstallDeamon_Handle, (int) mobile, status);
			} else {
				Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selMobile_didInstallDeamon_Handle, (int) mobile, status);
			}
		}
		static readonly IntPtr selMobile_didChangeName_Handle = Selector.GetHandle ("mobile:didChangeName:");
		
		[Export ("mobile:didChangeName:")]
		public virtual void MobileDidChangeName (MobileType mobile, string name)
		{
			if (name == null)
				throw new ArgumentNullException ("name");
			// A temporary native string built from name. It is released below, once the message
			// returns.
			IntPtr arg_name = NSString.CreateNative (name);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selMobile_didChangeName_Handle, (int) mobile, arg_name);
			} else {
				Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selMobile_didChangeName_Handle, (int) mobile, arg_name);
			}
			NSString.ReleaseNative (arg_name);
		}
		static readonly IntPtr selMobile_didChangeState_Handle = Selector.GetHandle ("mobile:didChangeState:");
		
		[Export ("mobile:didChangeState:")]
		public virtual void MobileDidChangeState (MobileType mobile, MobileState state)
		{
			if (IsDirectBinding) {
				// Both enums are sent as their int values, in selector order: mobile, then state.
				Messaging.void_objc_msgSend_int_int (this.Handle, selMobile_didChangeState_Handle, (int) mobile, (int) state);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selMobile_didChangeState_Handle, (int) mobile, (int) state);
			}
		}
		static readonly IntPtr selMobile_didChangeTotalCapacity_Handle = Selector.GetHandle ("mobile:didChangeTotalCapacity:");
		
		[Export ("mobile:didChangeTotalCapacity:")]
		public virtual void MobileDidChangeTotalCapacity (MobileType mobile, long size)
		{
			if (IsDirectBinding) {
				// size uses the Int64 message variant, so large capacities keep all their bits.
				// For example, 68719476736 bytes would not fit in an int.
				Messaging.void_objc_msgSend_int_Int64 (this.Handle, selMobile_didChangeTotalCapacity_Handle, (int) mobile, size);
			} else {
				Messaging.void_objc_msgSendSuper_int_Int64 (this.SuperHandle, selMobile_didChangeTotalCapacity_Handle, (int) mobile, size);
			}
		}
		static readonly IntPtr selSetTransferEnabled_Handle = Selector.GetHandle ("setTransferEnabled:");
		
		[Export ("setTransferEnabled:")]
		public virtual void SetTransferEnabled (bool enabled)
		{
			if (IsDirectBinding) {
				// Like SetFlipEnabled, this is a method rather than a property, and it keeps no
				// managed copy of the flag.
				Messaging.void_objc_msgSend_bool (this.Handle, selSetTransferEnabled_Handle, enabled);
			} else {
				Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetTransferEnabled_Handle, enabled);
			}
		}
		static readonly IntPtr selClearDataAlert_withPhone_Handle = Selector.GetHandle ("clearDataAlert:withPhone:");
		
		[Export ("clearDataAlert:withPhone:")]
		public virtual NSAlert ClearDataAlert (NSArray array, string phone)
		{
			// Both parameters are checked before any native string is created, so a null in either
			// one throws without leaving a temporary behind.
			if (array == null)
				throw new ArgumentNullException ("array");
			if (phone == null)
				throw new ArgumentNullException ("phone");
			IntPtr arg_phone = NSString.CreateNative (phone);
			NSAlert ret;
			if (IsDirectBinding) {
				// GetNSObject turns the returned pointer into a managed NSAlert. It reuses an
				// existing wrapper for that pointer if one exists.
				ret = Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, selClearDataAlert_withPhone_Handle, array.Handle, arg_phone));
			} else {
				ret = Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selClearDataAlert_withPhone_Handle, array.Handle, arg_phone));
			}
			// Only the temporary phone string is released. The array came from the caller and was
			// passed by handle, and the returned alert stays with ret.
			NSString.ReleaseNative (arg_phone);
			return ret;
		}
		static readonly IntPtr selCloseTransferWindow_Handle = Selector.GetHandle ("closeTransferWindow");
		
		[Export ("closeTransferWindow")]
		public virtual void CloseTransferWindow ()
		{
			if (IsDirectBinding) {
				// No arguments are sent beyond the receiver and the selector.
				Messaging.void_objc_msgSend (this.Handle, selCloseTransferWindow_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseTransferWindow_Handle);
			}
		}
		static readonly IntPtr selCloseWipeWindow_Handle = Selector.GetHandle ("closeWipeWindow");
		
		[Export ("closeWipeWindow")]
		public virtual void CloseWipeWindow ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selCloseWipeWindow_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selCloseWipeWindow_Handle);
			}
		}
		static readonly IntPtr selCommonAlert_Handle = Selector.GetHandle ("commonAlert:");
		
		[Export ("commonAlert:")]
		public virtual NSAlert CommonAlert (AlertCode code)
		{
			if (IsDirectBinding) {
				// This overload and the next one map to two different selectors, commonAlert: and
				// commonAlert:withString:. The choice between them is made at compile time by the
				// argument count.
				return Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSend_int (this.Handle, selCommonAlert_Handle, (int) code));
			} else {
				return Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selCommonAlert_Handle, (int) code));
			}
		}
		static readonly IntPtr selCommonAlert_withString_Handle = Selector.GetHandle ("commonAlert:withString:");
		
		[Export ("commonAlert:withString:")]
		public virtual NSAlert CommonAlert (AlertCode code, string str)
		{
			// Only this overload takes a string, and it rejects null before converting it.
			if (str == null)
				throw new ArgumentNullException ("str");
			IntPtr arg_str = NSString.CreateNative (str);
			NSAlert ret;
			if (IsDirectBinding) {
				ret = Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSend_int_IntPtr (this.Handle, selCommonAlert_withString_Handle, (int) code, arg_str));
			} else {
				ret = Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selCommonAlert_withString_Handle, (int) code, arg_str));
			}
			// Released after the wrapper is made. The alert pointer is already held in ret, so the
			// order of these two steps is safe for the return value.
			NSString.ReleaseNative (arg_str);
			return ret;
		}
		static readonly IntPtr selConfirmContentAlert_destinationPhone_Handle = Selector.GetHandle ("confirmContentAlert:destinationPhone:");
		
		[Export ("confirmContentAlert:destinationPhone:")]
		public virtual NSAlert ConfirmContentAlert (string content, string phone)
		{
			// Both strings are checked first, so neither temporary is created unless both can be.
			if (content == null)
				throw new ArgumentNullException ("content");
			if (phone == null)
				throw new ArgumentNullException ("phone");
			// Two temporaries are created in this order and released in the same order after the
			// message. Neither one is freed before the native call returns.
			IntPtr arg_content = NSString.CreateNative (content);
			IntPtr arg_phone = NSString.CreateNative (phone);
			NSAlert ret;
			if (IsDirectBinding) {
				ret = Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSend_IntPtr_IntPtr (this.Handle, selConfirmContentAlert_destinationPhone_Handle, arg_content, arg_phone));
			} else {
				ret = Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selConfirmContentAlert_destinationPhone_Handle, arg_content, arg_phone));
			}
			NSString.ReleaseNative (arg_content);
			NSString.ReleaseNative (arg_phone);
			return ret;
		}
		static readonly IntPtr selConnectFailReasonAlert_Handle = Selector.GetHandle ("connectFailReasonAlert:");
		
		[Export ("connectFailReasonAlert:")]
		public virtual NSAlert ConnectFailReasonAlert (ConnectFailReason reason)
		{
			if (IsDirectBinding) {
				// The reason enum is forwarded as its int. The native result is wrapped as an
				// NSAlert, or null when nil comes back.
				return Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSend_int (this.Handle, selConnectFailReasonAlert_Handle, (int) reason));
			} else {
				return Runtime.GetNSObject<NSAlert> (Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selConnectFailReasonAlert_Handle, (int) reason));
			}
		}
		static readonly IntPtr selDecryptBackupFileResult_Handle = Selector.GetHandle ("decryptBackupFileResult:");
		
		[Export ("decryptBackupFileResult:")]
		public virtual void DecryptBackupFileResult (bool value)
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_bool (this.Handle, selDecryptBackupFileResult_Handle, value);
			} else {
				Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDecryptBackupFileResult_Handle, value);
			}
		}
		static readonly IntPtr selDeviceDisConnect_Handle = Selector.GetHandle ("deviceDisConnect");
		
		[Export ("deviceDisConnect")]
		public virtual void DeviceDisConnect ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selDeviceDisConnect_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selDeviceDisConnect_Handle);
			}
		}
		static readonly IntPtr selDisplayChildItem_Handle = Selector.GetHandle ("displayChildItem:");
		
		[Export ("displayChildItem:")]
		public virtual void DisplayChildItem (bool display)
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_bool (this.Handle, selDisplayChildItem_Handle, display);
			} else {
				Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selDisplayChildItem_Handle, display);
			}
		}
		static readonly IntPtr selDisplayiOSRecoveryModeView_Handle = Selector.GetHandle ("displayiOSRecoveryModeView:");
		
		[Export ("displayiOSRecoveryModeView:")]
		public virtual NSWindow DisplayiOSRecoveryModeView (int device)
		{
			if (IsDirectBinding) {
				// device is a plain int, not an enum. The result is wrapped as an NSWindow.
				return Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend_int (this.Handle, selDisplayiOSRecoveryModeView_Handle, device));
			} else {
				return Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper_int (this.SuperHandle, selDisplayiOSRecoveryModeView_Handle, device));
			}
		}
		static readonly IntPtr selGetBlackBerryPasswordWithAccount_withPIN_Handle = Selector.GetHandle ("getBlackBerryPasswordWithAccount:withPIN:");
		
		[Export ("getBlackBerryPasswordWithAccount:withPIN:")]
		public virtual void GetBlackBerryPassword (string account, string PIN)
		{
			// Both account and PIN are required. Null in either one throws before any conversion.
			if (account == null)
				throw new ArgumentNullException ("account");
			if (PIN == null)
				throw new ArgumentNullException ("PIN");
			IntPtr arg_account = NSString.CreateNative (account);
			IntPtr arg_PIN = NSString.CreateNative (PIN);
			if (IsDirectBinding) {
				// The method returns nothing despite its name. It only sends the account and PIN
				// strings, in selector order.
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selGetBlackBerryPasswordWithAccount_withPIN_Handle, arg_account, arg_PIN);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selGetBlackBerryPasswordWithAccount_withPIN_Handle, arg_account, arg_PIN);
			}
			// Both temporaries are released once the message returns.
			NSString.ReleaseNative (arg_account);
			NSString.ReleaseNative (arg_PIN);
		}
		static readonly IntPtr selHideAboutPanel_Handle = Selector.GetHandle ("hideAboutPanel");
		
		[Export ("hideAboutPanel")]
		public virtual void HideAboutPanel ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selHideAboutPanel_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selHideAboutPanel_Handle);
			}
		}
		static readonly IntPtr seliCloudDownloadProgress_size_Handle = Selector.GetHandle ("iCloudDownloadProgress:size:");
		
		[Export ("iCloudDownloadProgress:size:")]
		public virtual void ICloudDownloadProgress (long progress, long size)
		{
			if (IsDirectBinding) {
				// Both values use 64-bit slots, so progress and size keep their full range.
				// Nothing here compares progress with size.
				Messaging.void_objc_msgSend_Int64_Int64 (this.Handle, seliCloudDownloadProgress_size_Handle, progress, size);
			} else {
				Messaging.void_objc_msgSendSuper_Int64_Int64 (this.SuperHandle, seliCloudDownloadProgress_size_Handle, progress, size);
			}
		}
		static readonly IntPtr seliCloudDownloadResult_Handle = Selector.GetHandle ("iCloudDownloadResult:");
		
		[Export ("iCloudDownloadResult:")]
		public virtual void ICloudDownloadResult (ICloudDownloadResult result)
		{
			if (IsDirectBinding) {
				// The parameter's type is the ICloudDownloadResult enum, which shares its name
				// with this method. The cast sends that enum's underlying int.
				Messaging.void_objc_msgSend_int (this.Handle, seliCloudDownloadResult_Handle, (int) result);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, seliCloudDownloadResult_Handle, (int) result);
			}
		}
		static readonly IntPtr seliCloudLoginResult_Handle = Selector.GetHandle ("iCloudLoginResult:");
		
		[Export ("iCloudLoginResult:")]
		public virtual void ICloudLoginResult (ICloudLoginFailReason failReason)
		{
			if (IsDirectBinding) {
				// failReason is forwarded as an int. How success and failure are encoded is
				// decided on the native side.
				Messaging.void_objc_msgSend_int (this.Handle, seliCloudLoginResult_Handle, (int) failReason);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, seliCloudLoginResult_Handle, (int) failReason);
			}
		}
		static readonly IntPtr selInitializeFeedback_userEmail_Handle = Selector.GetHandle ("initializeFeedback:userEmail:");
		
		[Export ("initializeFeedback:userEmail:")]
		public virtual void InitializeFeedback (NSArray file, string email)
		{
			IntPtr arg_email = NSString.CreateNative (email);
			if (IsDirectBinding) {
				// A null file array is sent as nil, without throwing.
				Messaging.void_objc_msgSend_IntPtr_IntPtr (this.Handle, selInitializeFeedback_userEmail_Handle, file == null ? IntPtr.Zero : file.Handle, arg_email);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr_IntPtr (this.SuperHandle, selInitializeFeedback_userEmail_Handle, file == null ? IntPtr.Zero : file.Handle, arg_email);
			}
			NSString.ReleaseNative (arg_email);
		}
		static readonly IntPtr selInitializeTrialLimit_Handle = Selector.GetHandle ("initializeTrialLimit:");
		
		[Export ("initializeTrialLimit:")]
		public virtual void InitializeTrialLimit (NSArray urls)
		{
			if (IsDirectBinding) {
				// A null urls array is sent as nil, without throwing.
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selInitializeTrialLimit_Handle, urls == null ? IntPtr.Zero : urls.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selInitializeTrialLimit_Handle, urls == null ? IntPtr.Zero : urls.Handle);
			}
		}
		static readonly IntPtr selIsAuth_Handle = Selector.GetHandle ("isAuth");
		
		[Export ("isAuth")]
		public virtual bool IsAuth ()
		{
			if (IsDirectBinding) {
				// Returns the native BOOL result as a managed bool.
				return Messaging.bool_objc_msgSend (this.Handle, selIsAuth_Handle);
			} else {
				return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsAuth_Handle);
			}
		}
		static readonly IntPtr selIsLogin_Handle = Selector.GetHandle ("isLogin");
		
		[Export ("isLogin")]
		public virtual bool IsLogin ()
		{
			if (IsDirectBinding) {
				return Messaging.bool_objc_msgSend (this.Handle, selIsLogin_Handle);
			} else {
				return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsLogin_Handle);
			}
		}
		static readonly IntPtr selMemberEmail_Handle = Selector.GetHandle ("memberEmail");
		
		[Export ("memberEmail")]
		public virtual string MemberEmail ()
		{
			if (IsDirectBinding) {
				// FromHandle copies the returned NSString into a managed string. A nil result
				// gives null.
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selMemberEmail_Handle));
			} else {
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selMemberEmail_Handle));
			}
		}
		static readonly IntPtr selModeChanged_restore_Handle = Selector.GetHandle ("modeChanged:restore:");
		
		[Export ("modeChanged:restore:")]
		public virtual void ModeChanged (TransferMode mode, RestoreOption restore)
		{
			if (IsDirectBinding) {
				// Sends mode and restore as ints, in selector order.
				Messaging.void_objc_msgSend_int_int (this.Handle, selModeChanged_restore_Handle, (int) mode, (int) restore);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selModeChanged_restore_Handle, (int) mode, (int) restore);
			}
		}
		static readonly IntPtr selOpenConfirmWipeWindow_Handle = Selector.GetHandle ("openConfirmWipeWindow");
		
		[Export ("openConfirmWipeWindow")]
		public virtual void OpenConfirmWipeWindow ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selOpenConfirmWipeWindow_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenConfirmWipeWindow_Handle);
			}
		}
		static readonly IntPtr selOpenRestoreWindow_Handle = Selector.GetHandle ("openRestoreWindow");
		
		[Export ("openRestoreWindow")]
		public virtual int OpenRestoreWindow ()
		{
			if (IsDirectBinding) {
				// Returns the native int result without interpreting it.
				return Messaging.int_objc_msgSend (this.Handle, selOpenRestoreWindow_Handle);
			} else {
				return Messaging.int_objc_msgSendSuper (this.SuperHandle, selOpenRestoreWindow_Handle);
			}
		}
		static readonly IntPtr selOpenWipeWindowForSE_Handle = Selector.GetHandle ("openWipeWindowForSE");
		
		[Export ("openWipeWindowForSE")]
		public virtual void OpenWipeWindowForSE ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selOpenWipeWindowForSE_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selOpenWipeWindowForSE_Handle);
			}
		}
		static readonly IntPtr selParseiCloudBackupInfoResult_Fileinfos_Handle = Selector.GetHandle ("ParseiCloudBackupInfoResult:Fileinfos:");
		
		[Export ("ParseiCloudBackupInfoResult:Fileinfos:")]
		public virtual void ParseiCloudBackupInfoResult (ICloudBackupParseResult result, NSArray fileInfos)
		{
			// A null fileInfos throws before any message is sent. Otherwise its handle is passed
			// directly, together with the result as an int.
			if (fileInfos == null)
				throw new ArgumentNullException ("value1");
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selParseiCloudBackupInfoResult_Fileinfos_Handle, (int) result, fileInfos.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selParseiCloudBackupInfoResult_Fileinfos_Handle, (int) result, fileInfos.Handle);
			}
		}
		static readonly IntPtr selPassWordFromiOSBackupEncryWindow_Handle = Selector.GetHandle ("passWordFromiOSBackupEncryWindow");
		
		[Export ("passWordFromiOSBackupEncryWindow")]
		public virtual string PassWordFromiOSBackupEncryWindow ()
		{
			if (IsDirectBinding) {
				// Converts the returned NSString into a managed string, and gives null for nil.
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selPassWordFromiOSBackupEncryWindow_Handle));
			} else {
				return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selPassWordFromiOSBackupEncryWindow_Handle));
			}
		}
		static readonly IntPtr selRegistVerifyThread_Handle = Selector.GetHandle ("registVerifyThread");
		
		[Export ("registVerifyThread")]
		public virtual NSThread RegistVerifyThread ()
		{
			if (IsDirectBinding) {
				// The returned native thread is wrapped as an NSThread, reusing any existing
				// wrapper for that pointer.
				return Runtime.GetNSObject<NSThread> (Messaging.IntPtr_objc_msgSend (this.Handle, selRegistVerifyThread_Handle));
			} else {
				return Runtime.GetNSObject<NSThread> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegistVerifyThread_Handle));
			}
		}
		static readonly IntPtr selRunWAFLimitAlert_Handle = Selector.GetHandle ("runWAFLimitAlert:");
		
		[Export ("runWAFLimitAlert:")]
		public virtual void RunWAFLimitAlert (AlertCode code)
		{
			if (IsDirectBinding) {
				// Sends the alert code as an int. Unlike CommonAlert, nothing is returned.
				Messaging.void_objc_msgSend_int (this.Handle, selRunWAFLimitAlert_Handle, (int) code);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selRunWAFLimitAlert_Handle, (int) code);
			}
		}
		static readonly IntPtr selContent_didChangeCheckState_Handle = Selector.GetHandle ("content:didChangeCheckState:");
		
		[Export ("content:didChangeCheckState:")]
		public virtual void ContentDidChangeCheckState (TransferContent content, bool check)
		{
			if (IsDirectBinding) {
				// The content enum is sent as an int, and check is sent as a BOOL.
				Messaging.void_objc_msgSend_int_bool (this.Handle, selContent_didChangeCheckState_Handle, (int) content, check);
			} else {
				Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selContent_didChangeCheckState_Handle, (int) content, check);
			}
		}
		static readonly IntPtr selContent_didChangeEnable_Handle = Selector.GetHandle ("content:didChangeEnable:");
		
		[Export ("content:didChangeEnable:")]
		public virtual void ContentDidChangeEnable (TransferContent content, bool enable)
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_bool (this.Handle, selContent_didChangeEnable_Handle, (int) content, enable);
			} else {
				Messaging.void_objc_msgSendSuper_int_bool (this.SuperHandle, selContent_didChangeEnable_Handle, (int) content, enable);
			}
		}
		static readonly IntPtr selContent_didChangeItemCount_Handle = Selector.GetHandle ("content:didChangeItemCount:");
		
		[Export ("content:didChangeItemCount:")]
		public virtual void ContentDidChangeItemCount (TransferContent content, int count)
		{
			if (IsDirectBinding) {
				// Both arguments are sent as ints, with the content first.
				Messaging.void_objc_msgSend_int_int (this.Handle, selContent_didChangeItemCount_Handle, (int) content, count);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selContent_didChangeItemCount_Handle, (int) content, count);
			}
		}
		static readonly IntPtr selContent_didChangeState_Handle = Selector.GetHandle ("content:didChangeState:");
		
		[Export ("content:didChangeState:")]
		public virtual void ContentDidChangeState (TransferContent content, ContentState state)
		{
			if (IsDirectBinding) {
				// The content and state enums are forwarded as ints.
				Messaging.void_objc_msgSend_int_int (this.Handle, selContent_didChangeState_Handle, (int) content, (int) state);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selContent_didChangeState_Handle, (int) content, (int) state);
			}
		}
		static readonly IntPtr selGroup_didChangeFinishItemCount_Handle = Selector.GetHandle ("group:didChangeFinishItemCount:");
		
		[Export ("group:didChangeFinishItemCount:")]
		public virtual void GroupDidChangeFinishItemCount (int groupID, int finishItemCount)
		{
			if (IsDirectBinding) {
				// groupID and finishItemCount are both ints, passed in selector order.
				Messaging.void_objc_msgSend_int_int (this.Handle, selGroup_didChangeFinishItemCount_Handle, groupID, finishItemCount);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selGroup_didChangeFinishItemCount_Handle, groupID, finishItemCount);
			}
		}
		static readonly IntPtr selGroup_didChangeState_Handle = Selector.GetHandle ("group:didChangeState:");
		
		[Export ("group:didChangeState:")]
		public virtual void GroupDidChangeState (int groupID, GroupState state)
		{
			if (IsDirectBinding) {
				// The GroupState value is sent as its int.
				Messaging.void_objc_msgSend_int_int (this.Handle, selGroup_didChangeState_Handle, groupID, (int) state);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selGroup_didChangeState_Handle, groupID, (int) state);
			}
		}
		static readonly IntPtr selSetiTunesMusicSelectSize_Handle = Selector.GetHandle ("setiTunesMusicSelectSize:");
		
		[Export ("setiTunesMusicSelectSize:")]
		public virtual void SetiTunesMusicSelectSize (string size)
		{
			// size is a string here, not a number, so it is required and converted to a temporary
			// NSString.
			if (size == null)
				throw new ArgumentNullException ("size");
			IntPtr arg_size = NSString.CreateNative (size);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetiTunesMusicSelectSize_Handle, arg_size);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetiTunesMusicSelectSize_Handle, arg_size);
			}
			NSString.ReleaseNative (arg_size);
		}
		static readonly IntPtr selSetRestoreData_Handle = Selector.GetHandle ("setRestoreData:");
		
		[Export ("setRestoreData:")]
		public virtual void SetRestoreData (NSArray data)
		{
			if (data == null)
				throw new ArgumentNullException ("data");
			if (IsDirectBinding) {
				// The caller's array is passed by handle. Nothing is copied or released on this
				// side.
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetRestoreData_Handle, data.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetRestoreData_Handle, data.Handle);
			}
		}
		static readonly IntPtr selTask_didFailWithErrorCode_Handle = Selector.GetHandle ("task:didFailWithErrorCode:");
		
		[Export ("task:didFailWithErrorCode:")]
		public virtual void TaskDidFailWithErrorCode (int taskID, TaskErrorCode errorCode)
		{
			if (IsDirectBinding) {
				// The TaskErrorCode is forwarded as its int next to the task id.
				Messaging.void_objc_msgSend_int_int (this.Handle, selTask_didFailWithErrorCode_Handle, taskID, (int) errorCode);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selTask_didFailWithErrorCode_Handle, taskID, (int) errorCode);
			}
		}
		static readonly IntPtr selTask_didFailWithErrorDescription_Handle = Selector.GetHandle ("task:didFailWithErrorDescription:");
		
		[Export ("task:didFailWithErrorDescription:")]
		public virtual void TaskDidFailWithErrorDescription (int taskID, string errorMessage)
		{
			if (errorMessage == null)
				throw new ArgumentNullException ("errorMessage");
			// A temporary string holding the error text, released after the call.
			IntPtr arg_errorMessage = NSString.CreateNative (errorMessage);
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_int_IntPtr (this.Handle, selTask_didFailWithErrorDescription_Handle, taskID, arg_errorMessage);
			} else {
				Messaging.void_objc_msgSendSuper_int_IntPtr (this.SuperHandle, selTask_didFailWithErrorDescription_Handle, taskID, arg_errorMessage);
			}
			NSString.ReleaseNative (arg_errorMessage);
		}
		static readonly IntPtr selTask_didChangeTransferProgress_Handle = Selector.GetHandle ("task:didChangeTransferProgress:");
		
		[Export ("task:didChangeTransferProgress:")]
		public virtual void TaskDidChangeTransferProgress (int taskID, float progress)
		{
			if (IsDirectBinding) {
				// progress is a float, sent with no range check.
				Messaging.void_objc_msgSend_int_float (this.Handle, selTask_didChangeTransferProgress_Handle, taskID, progress);
			} else {
				Messaging.void_objc_msgSendSuper_int_float (this.SuperHandle, selTask_didChangeTransferProgress_Handle, taskID, progress);
			}
		}
		static readonly IntPtr selTask_didChangeState_Handle = Selector.GetHandle ("task:didChangeState:");
		
		[Export ("task:didChangeState:")]
		public virtual void TaskDidChangeState (int taskID, TaskState state)
		{
			if (IsDirectBinding) {
				// The TaskState is sent as its int.
				Messaging.void_objc_msgSend_int_int (this.Handle, selTask_didChangeState_Handle, taskID, (int) state);
			} else {
				Messaging.void_objc_msgSendSuper_int_int (this.SuperHandle, selTask_didChangeState_Handle, taskID, (int) state);
			}
		}
		static readonly IntPtr selTransferStateDidChanged_Handle = Selector.GetHandle ("transferStateDidChanged:");
		
		[Export ("transferStateDidChanged:")]
		public virtual void TransferStateDidChanged (TransferState state)
		{
			if (IsDirectBinding) {
				// Sends the TransferState enum as an int.
				Messaging.void_objc_msgSend_int (this.Handle, selTransferStateDidChanged_Handle, (int) state);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selTransferStateDidChanged_Handle, (int) state);
			}
		}
		static readonly IntPtr selTransferProgressDidChanged_Handle = Selector.GetHandle ("transferProgressDidChanged:");
		
		[Export ("transferProgressDidChanged:")]
		public virtual void TransferProgressDidChanged (float progress)
		{
			if (IsDirectBinding) {
				// Uses the float variant, so the value is not truncated to an int.
				Messaging.void_objc_msgSend_float (this.Handle, selTransferProgressDidChanged_Handle, progress);
			} else {
				Messaging.void_objc_msgSendSuper_float (this.SuperHandle, selTransferProgressDidChanged_Handle, progress);
			}
		}
		static readonly IntPtr selShowAboutPanel_Handle = Selector.GetHandle ("showAboutPanel");
		
		[Export ("showAboutPanel")]
		public virtual void ShowAboutPanel ()
		{
			if (IsDirectBinding) {
				// Sends the message with no arguments.
				Messaging.void_objc_msgSend (this.Handle, selShowAboutPanel_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowAboutPanel_Handle);
			}
		}
		static readonly IntPtr selShowBlackBerryGuide_Handle = Selector.GetHandle ("showBlackBerryGuide");
		
		[Export ("showBlackBerryGuide")]
		public virtual void ShowBlackBerryGuide ()
		{
			if (IsDirectBinding) {
				// Sends the message with no arguments.
				Messaging.void_objc_msgSend (this.Handle, selShowBlackBerryGuide_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selShowBlackBerryGuide_Handle);
			}
		}
		static readonly IntPtr selTransferDidStart_Handle = Selector.GetHandle ("transferDidStart");
		
		[Export ("transferDidStart")]
		public virtual void TransferDidStart ()
		{
			if (IsDirectBinding) {
				// Sends the message with no arguments.
				Messaging.void_objc_msgSend (this.Handle, selTransferDidStart_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selTransferDidStart_Handle);
			}
		}
		static readonly IntPtr selTransferLimitTimes_Handle = Selector.GetHandle ("transferLimitTimes");
		
		[Export ("transferLimitTimes")]
		public virtual int TransferLimitTimes ()
		{
			if (IsDirectBinding) {
				// Returns the native int as is.
				return Messaging.int_objc_msgSend (this.Handle, selTransferLimitTimes_Handle);
			} else {
				return Messaging.int_objc_msgSendSuper (this.SuperHandle, selTransferLimitTimes_Handle);
			}
		}
		static readonly IntPtr selTransferTaskForSE_status_progress_taskID_Handle = Selector.GetHandle ("transferTaskForSE:status:progress:taskID:");
		
		[Export ("transferTaskForSE:status:progress:taskID:")]
		public virtual void TransferTaskForSE (int task, SETransferStatus status, int progress, int taskID)
		{
			if (IsDirectBinding) {
				// Four ints go in selector order: task, status, progress, taskID. Because task and
				// taskID share a type, swapping them would compile but send the wrong values.
				Messaging.void_objc_msgSend_int_int_int_int (this.Handle, selTransferTaskForSE_status_progress_taskID_Handle, task, (int) status, progress, taskID);
			} else {
				Messaging.void_objc_msgSendSuper_int_int_int_int (this.SuperHandle, selTransferTaskForSE_status_progress_taskID_Handle, task, (int) status, progress, taskID);
			}
		}
		static readonly IntPtr selTransferWillStart_Handle = Selector.GetHandle ("transferWillStart:");
		
		[Export ("transferWillStart:")]
		public virtual void TransferWillStart (TransferMode action)
		{
			if (IsDirectBinding) {
				// The TransferMode parameter named action is sent as an int.
				Messaging.void_objc_msgSend_int (this.Handle, selTransferWillStart_Handle, (int) action);
			} else {
				Messaging.void_objc_msgSendSuper_int (this.SuperHandle, selTransferWillStart_Handle, (int) action);
			}
		}
		static readonly IntPtr selTrialLimitWindowReturnStatus_Handle = Selector.GetHandle ("trialLimitWindowReturnStatus");
		
		[Export ("trialLimitWindowReturnStatus")]
		public virtual int TrialLimitWindowReturnStatus ()
		{
			if (IsDirectBinding) {
				// Returns the native int result unchanged.
				return Messaging.int_objc_msgSend (this.Handle, selTrialLimitWindowReturnStatus_Handle);
			} else {
				return Messaging.int_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindowReturnStatus_Handle);
			}
		}
		static readonly IntPtr selWipeDeviceWillRestart_Handle = Selector.GetHandle ("wipeDeviceWillRestart");
		
		[Export ("wipeDeviceWillRestart")]
		public virtual void WipeDeviceWillRestart ()
		{
			if (IsDirectBinding) {
				// Sends the message with no arguments.
				Messaging.void_objc_msgSend (this.Handle, selWipeDeviceWillRestart_Handle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selWipeDeviceWillRestart_Handle);
			}
		}
		static readonly IntPtr selAndroidAuthorizeTipWindow_Handle = Selector.GetHandle ("androidAuthorizeTipWindow");
		
		[Export ("androidAuthorizeTipWindow")]
		public virtual NSWindow AndroidAuthorizeTipWindow {
			get {
				NSWindow ret;
				// Each read sends a new message, so the window is fetched again every time rather
				// than cached.
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidAuthorizeTipWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidAuthorizeTipWindow_Handle));
				}
				// Overwritten on every read. The field holds the most recent result, which is null
				// if the native side returned nil.
				__mt_AndroidAuthorizeTipWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selAndroidRecommendationWindow_Handle = Selector.GetHandle ("androidRecommendationWindow");
		
		[Export ("androidRecommendationWindow")]
		public virtual NSWindow AndroidRecommendationWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidRecommendationWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidRecommendationWindow_Handle));
				}
				// The same pattern as above: this holds the last window returned, so its wrapper
				// stays reachable.
				__mt_AndroidRecommendationWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selAndroidReconnectTipWindow_Handle = Selector.GetHandle ("androidReconnectTipWindow");
		
		[Export ("androidReconnectTipWindow")]
		public virtual NSWindow AndroidReconnectTipWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selAndroidReconnectTipWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selAndroidReconnectTipWindow_Handle));
				}
				// Keeps the latest wrapper reachable until it is replaced by a later read or
				// cleared by Dispose.
				__mt_AndroidReconnectTipWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selSetCollectDelegateHandle = Selector.GetHandle ("setCollectDelegate:");

		/// <summary>
		/// A write-only property with no getter.
		/// </summary>
		public virtual TransfaceCollectDelegate CollectDelegate {
			[Export ("setCollectDelegate:")]
			set {
				// Because null throws, this setter cannot detach a collect delegate once one is
				// set.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					// The native object receives only the delegate's handle. The managed object is
					// held through the field assigned below.
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetCollectDelegateHandle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetCollectDelegateHandle, value.Handle);
				}
				// This is set only after the message is sent, so if the send throws, the field
				// keeps the previous delegate.
				__mt_CollectDelegate_var = value;
			}
		}
		static readonly IntPtr selConnectWindow_Handle = Selector.GetHandle ("connectWindow");
		
		[Export ("connectWindow")]
		public virtual NSWindow ConnectWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selConnectWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selConnectWindow_Handle));
				}
				// Replaced on each read with the latest window wrapper.
				__mt_ConnectWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selSetDelegateHandle = Selector.GetHandle ("setDelegate:");

		/// <summary>
		/// Write-only, like CollectDelegate. Null throws, so the delegate cannot be cleared through
		/// this setter.
		/// </summary>
		public virtual TransfaceDelegate Delegate {
			[Export ("setDelegate:")]
			set {
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegateHandle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegateHandle, value.Handle);
				}
				// Storing the delegate keeps its managed instance alive while this wrapper exists.
				__mt_Delegate_var = value;
			}
		}
		static readonly IntPtr selFeedbackWindow_Handle = Selector.GetHandle ("feedbackWindow");
		
		[Export ("feedbackWindow")]
		public virtual NSWindow FeedbackWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selFeedbackWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFeedbackWindow_Handle));
				}
				// Holds the last feedback window that was returned.
				__mt_FeedbackWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selInstallDeamonWindow_Handle = Selector.GetHandle ("InstallDeamonWindow");
		
		/// <summary>
		/// The selector begins with a capital I. Only this Export string reaches the native side,
		/// not the property name.
		/// </summary>
		[Export ("InstallDeamonWindow")]
		public virtual NSWindow InstallDeamonWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selInstallDeamonWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selInstallDeamonWindow_Handle));
				}
				__mt_InstallDeamonWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selIosRecommendationWindow_Handle = Selector.GetHandle ("iosRecommendationWindow");
		
		/// <summary>
		/// The managed name iOSRecommendationWindow differs from the exported selector
		/// iosRecommendationWindow. Native code sees only the selector.
		/// </summary>
		[Export ("iosRecommendationWindow")]
		public virtual NSWindow iOSRecommendationWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selIosRecommendationWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selIosRecommendationWindow_Handle));
				}
				__mt_iOSRecommendationWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selLGPTPWindow_Handle = Selector.GetHandle ("LGPTPWindow");
		
		[Export ("LGPTPWindow")]
		public virtual NSWindow LGPTPWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selLGPTPWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLGPTPWindow_Handle));
				}
				// Holds the last window read through this property.
				__mt_LGPTPWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selTransferWindow_Handle = Selector.GetHandle ("transferWindow");
		
		[Export ("transferWindow")]
		public virtual NSWindow TransferWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selTransferWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTransferWindow_Handle));
				}
				// Holds the last transfer window read through this property.
				__mt_TransferWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selTrialLimitWindow_Handle = Selector.GetHandle ("trialLimitWindow");
		
		[Export ("trialLimitWindow")]
		public virtual NSWindow TrialLimitWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selTrialLimitWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selTrialLimitWindow_Handle));
				}
				// Holds the last trial-limit window read through this property.
				__mt_TrialLimitWindow_var = ret;
				return ret;
			}
		}
		static readonly IntPtr selUSBDebugTipWindow_Handle = Selector.GetHandle ("usbDebugTipWindow");
		
		[Export ("usbDebugTipWindow")]
		public virtual NSWindow USBDebugTipWindow {
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selUSBDebugTipWindow_Handle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selUSBDebugTipWindow_Handle));
				}
				// Holds the last window read through this property.
				__mt_USBDebugTipWindow_var = ret;
				return ret;
			}
		}
		/// <summary>
		/// The base disposal runs first. The managed references are dropped only if it has left
		/// Handle at zero.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			// When the handle is still non-zero after base disposal, every field keeps its
			// reference.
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
