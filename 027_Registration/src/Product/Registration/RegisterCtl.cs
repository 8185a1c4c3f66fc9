/*
 * Wraps the Objective-C class RegisterCtl so managed code can send it messages, and the runtime
 * can reach the exported members. Every method and property picks a selector handle cached in a
 * static field and converts managed arguments to native handles. It then sends the message either
 * to the object itself or to its superclass implementation, depending on the IsDirectBinding flag
 * that every constructor sets. Object results are mapped back to managed wrappers. Four fields
 * keep the delegate and window objects last seen, and Dispose drops them once the native handle is
 * gone.
 */
using System;
using MonoMac.Foundation;
using MonoMac.ObjCRuntime;
using MonoMac.AppKit;
using Registration_new;

namespace Product.Registration
{
	/// <summary>
	/// Registering under the native name with the wrapper flag set binds this type to the existing
	/// Objective-C class of that name, instead of having a new native class built for it.
	/// </summary>
	[Register("RegisterCtl", true)]
	public class RegisterCtl : NSObject
	{
		#region Constructors

		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[Export ("init")]
		public RegisterCtl() : base(NSObjectFlag.Empty)
		{
			// The flag is true only when the runtime type lives in the same assembly as
			// Messaging.this_assembly. A subclass declared in another assembly gets false, and
			// every call below then takes the superclass path.
			IsDirectBinding = (this.GetType().Assembly == Messaging.this_assembly);
			// Because the base constructor ran with NSObjectFlag.Empty, no init has been sent yet.
			// This branch sends it, directly or through SuperHandle, and InitializeHandle adopts
			// the handle that init returns.
			if (IsDirectBinding)
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, MonoMac.ObjCRuntime.Selector.Init), "init");
			else
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, MonoMac.ObjCRuntime.Selector.Init), "init");
		}

		/// <summary>
		/// Exported as initWithCoder: so the selector is known to the runtime, but it never
		/// produces an instance.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public RegisterCtl(NSCoder coder) : base(NSObjectFlag.Empty)
		{
			// Any attempt to build this object from an archive ends here, before any native call
			// is made.
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}

		/// <summary>
		/// Used by subclasses that perform their own native initialization: only the binding mode
		/// is recorded, and no init message is sent.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public RegisterCtl(NSObjectFlag t) : base(t)
		{
			IsDirectBinding = (this.GetType().Assembly == Messaging.this_assembly);
		}

		/// <summary>
		/// Wraps a native instance that already exists, given its handle. Nothing is sent to the
		/// object; only the binding mode is worked out.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public RegisterCtl(IntPtr handle) : base(handle)
		{
			IsDirectBinding = (this.GetType().Assembly == Messaging.this_assembly);
		}

		#endregion

		/// <summary>
		/// The class handle comes from class_ptr, which is resolved once by name when the type
		/// initializes.
		/// </summary>
		public override IntPtr ClassHandle { get { return class_ptr; } }

		#region Selectors

		/// <summary>
		/// Each selector is kept twice: as a handle resolved once through Selector.GetHandle, and
		/// as a string constant with the same text. The methods send only the handles, so renaming
		/// a selector means changing the Export attribute and the handle string together.
		/// </summary>
		private static readonly IntPtr selClickBuyURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickBuyURL:");

		private const string selClickBuyURL_ = "clickBuyURL:";

		private static readonly IntPtr selClickCustomerServiceURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickCustomerServiceURL:");

		private const string selClickCustomerServiceURL_ = "clickCustomerServiceURL:";

		private static readonly IntPtr selClickHelpOnlineURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickHelpOnlineURL:");

		private const string selClickHelpOnlineURL_ = "clickHelpOnlineURL:";

		private static readonly IntPtr selClickHomePageURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickHomePageURL:");

		private const string selClickHomePageURL_ = "clickHomePageURL:";

		private static readonly IntPtr selClickProductPageURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickProductPageURL:");

		private const string selClickProductPageURL_ = "clickProductPageURL:";

		private static readonly IntPtr selClickSupportURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickSupportURL:");

		private const string selClickSupportURL_ = "clickSupportURL:";

		private static readonly IntPtr selClickSurveyURL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("clickSurveyURL:");

		private const string selClickSurveyURL_ = "clickSurveyURL:";

		private static readonly IntPtr selDelegateHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("delegate");

		private const string selDelegate = "delegate";

		private static readonly IntPtr selFirstWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("firstWindow");

		private const string selFirstWindow = "firstWindow";

		private static readonly IntPtr selHelpOnlineURLHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("helpOnlineURL");

		private const string selHelpOnlineURL = "helpOnlineURL";

		private static readonly IntPtr selIsForLaunchHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("isForLaunch");

		private const string selIsForLaunch = "isForLaunch";

		private static readonly IntPtr selIsRegistingHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("isRegisting");

		private const string selIsRegisting = "isRegisting";

		private static readonly IntPtr selJumpCBSHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("jumpCBS");

		private const string selJumpCBS = "jumpCBS";

		private static readonly IntPtr selLaunchWndHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("launchWnd");

		private const string selLaunchWnd = "launchWnd";

		private static readonly IntPtr selObjectForKey_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("objectForKey:");

		private const string selObjectForKey_ = "objectForKey:";

		private static readonly IntPtr selOpenCustom1URL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("openCustom1URL:");

		private const string selOpenCustom1URL_ = "openCustom1URL:";

		private static readonly IntPtr selOpenCustom2URL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("openCustom2URL:");

		private const string selOpenCustom2URL_ = "openCustom2URL:";

		private static readonly IntPtr selOpenCustom3URL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("openCustom3URL:");

		private const string selOpenCustom3URL_ = "openCustom3URL:";

		private static readonly IntPtr selOpenCustom4URL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("openCustom4URL:");

		private const string selOpenCustom4URL_ = "openCustom4URL:";

		private static readonly IntPtr selOpenCustom5URL_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("openCustom5URL:");

		private const string selOpenCustom5URL_ = "openCustom5URL:";

		private static readonly IntPtr selRegWndHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("regWnd");

		private const string selRegWnd = "regWnd";

		private static readonly IntPtr selRunModalWindowHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("runModalWindow");

		private const string selRunModalWindow = "runModalWindow";

		private static readonly IntPtr selSetDelegate_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setDelegate:");

		private const string selSetDelegate_ = "setDelegate:";

		private static readonly IntPtr selSetDesplayleftDays_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setDesplayleftDays:");

		private const string selSetDesplayleftDays_ = "setDesplayleftDays:";

		private static readonly IntPtr selSetDesplayLetfTimes_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setDesplayLetfTimes:");

		private const string selSetDesplayLetfTimes_ = "setDesplayLetfTimes:";

		private static readonly IntPtr selSetFirstWindow_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setFirstWindow:");

		private const string selSetFirstWindow_ = "setFirstWindow:";

		private static readonly IntPtr selSetIsForLaunch_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("setIsForLaunch:");

		private const string selSetIsForLaunch_ = "setIsForLaunch:";

		private static readonly IntPtr selShowAbout_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("showAbout:");

		private const string selShowAbout_ = "showAbout:";

		private static readonly IntPtr selShowRegister_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("showRegister:");

		private const string selShowRegister_ = "showRegister:";

		private static readonly IntPtr selShowRegisterSheet_Handle = MonoMac.ObjCRuntime.Selector.GetHandle ("showRegisterSheet:");

		private const string selShowRegisterSheet_ = "showRegisterSheet:";

		private static readonly IntPtr selSupportURLHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("supportURL");

		private const string selSupportURL = "supportURL";

		private static readonly IntPtr selUpdateStateHandle = MonoMac.ObjCRuntime.Selector.GetHandle ("updateState");

		private const string selUpdateState = "updateState";

		/// <summary>
		/// The name looked up here must match the one in the Register attribute; otherwise
		/// ClassHandle would point at a different native class.
		/// </summary>
		private static readonly IntPtr class_ptr = MonoMac.ObjCRuntime.Class.GetHandle ("RegisterCtl");

		#endregion

		#region Methods

		/// <summary>
		/// Forwards to the native action clickBuyURL:, passing the sender's handle. The reply is
		/// void, so nothing comes back to managed code.
		/// </summary>
		[Export ("clickBuyURL:")]
		public virtual void ClickBuyURL (NSObject sender)
		{
			// A null sender is rejected before any message is sent, so these actions cannot be
			// triggered from managed code with a nil sender.
			if (sender == null)
				throw new ArgumentNullException ("sender");

			// Same split as the constructor. A direct binding sends to Handle, while a subclass
			// from another assembly sends through SuperHandle, so the native implementation of
			// this class runs rather than a managed override.
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickBuyURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickBuyURL_Handle, sender.Handle);
			}
		}

		/// <summary>
		/// Same shape as ClickBuyURL: null check, then one void message carrying the sender handle.
		/// </summary>
		[Export ("clickCustomerServiceURL:")]
		public virtual void ClickCustomerServiceURL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickCustomerServiceURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickCustomerServiceURL_Handle, sender.Handle);
			}
		}

		[Export ("clickHelpOnlineURL:")]
		public virtual void ClickHelpOnlineURL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickHelpOnlineURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickHelpOnlineURL_Handle, sender.Handle);
			}
		}

		[Export ("clickHomePageURL:")]
		public virtual void ClickHomePageURL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickHomePageURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickHomePageURL_Handle, sender.Handle);
			}
		}

		[Export ("clickProductPageURL:")]
		public virtual void ClickProductPageURL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickProductPageURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickProductPageURL_Handle, sender.Handle);
			}
		}

		[Export ("clickSupportURL:")]
		public virtual void ClickSupportURL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickSupportURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickSupportURL_Handle, sender.Handle);
			}
		}

		/// <summary>
		/// Like the other click actions, this one differs only in the selector handle it sends.
		/// </summary>
		[Export ("clickSurveyURL:")]
		public virtual void ClickSurveyURL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selClickSurveyURL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selClickSurveyURL_Handle, sender.Handle);
			}
		}

		/// <summary>
		/// No argument and no reply, so it uses the plain void send without an IntPtr parameter.
		/// </summary>
		[Export ("jumpCBS")]
		public virtual void JumpCBS ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selJumpCBSHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selJumpCBSHandle);
			}
		}

		/// <summary>
		/// Converts the key into a temporary native string, sends objectForKey: with it, and turns
		/// the returned handle into a managed string. The method is declared to return a string, so
		/// the native reply is read as a string handle.
		/// </summary>
		[Export ("objectForKey:")]
		public virtual string objectForKey (string key)
		{
			if (key == null)
				throw new ArgumentNullException ("key");

			// The native copy of the key exists only for the duration of the call.
			var arg1 = NSString.CreateNative (key);
			string result;
			if (IsDirectBinding) {
				// The reply is converted before the key is released, so the result does not depend
				// on the temporary argument.
				result = NSString.FromHandle (Messaging.IntPtr_objc_msgSend_IntPtr (this.Handle, selObjectForKey_Handle, arg1));
			} else {
				result = NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper_IntPtr (this.SuperHandle, selObjectForKey_Handle, arg1));
			}
			// Frees the native key created above. It runs only when the send returns normally.
			NSString.ReleaseNative (arg1);
			return result;
		}

		/// <summary>
		/// OpenCustom1URL through OpenCustom5URL are identical apart from the selector. Each
		/// forwards the sender handle to its own native action.
		/// </summary>
		[Export ("openCustom1URL:")]
		public virtual void OpenCustom1URL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom1URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom1URL_Handle, sender.Handle);
			}
		}

		[Export ("openCustom2URL:")]
		public virtual void OpenCustom2URL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom2URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom2URL_Handle, sender.Handle);
			}
		}

		[Export ("openCustom3URL:")]
		public virtual void OpenCustom3URL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom3URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom3URL_Handle, sender.Handle);
			}
		}

		[Export ("openCustom4URL:")]
		public virtual void OpenCustom4URL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom4URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom4URL_Handle, sender.Handle);
			}
		}

		[Export ("openCustom5URL:")]
		public virtual void OpenCustom5URL (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selOpenCustom5URL_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selOpenCustom5URL_Handle, sender.Handle);
			}
		}

		/// <summary>
		/// Sends runModalWindow with no arguments and reads no reply. Any state it changes is seen
		/// afterwards through getters such as IsRegisting.
		/// </summary>
		[Export ("runModalWindow")]
		public virtual void RunModalWindow ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selRunModalWindowHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selRunModalWindowHandle);
			}
		}

		/// <summary>
		/// Forwards showAbout: with the sender's handle, after the same null check as the other
		/// actions.
		/// </summary>
		[Export ("showAbout:")]
		public virtual void ShowAbout (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selShowAbout_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selShowAbout_Handle, sender.Handle);
			}
		}

		/// <summary>
		/// showRegister: and showRegisterSheet: below follow the same pattern, each with its own
		/// selector.
		/// </summary>
		[Export ("showRegister:")]
		public virtual void ShowRegister (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selShowRegister_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selShowRegister_Handle, sender.Handle);
			}
		}

		[Export ("showRegisterSheet:")]
		public virtual void ShowRegisterSheet (NSObject sender)
		{
			if (sender == null)
				throw new ArgumentNullException ("sender");

			if (IsDirectBinding) {
				Messaging.void_objc_msgSend_IntPtr (this.Handle, selShowRegisterSheet_Handle, sender.Handle);
			} else {
				Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selShowRegisterSheet_Handle, sender.Handle);
			}
		}

		/// <summary>
		/// Sends updateState with no arguments. No value comes back, so the effect is visible only
		/// through the native side or later getter calls.
		/// </summary>
		[Export ("updateState")]
		public virtual void UpdateState ()
		{
			if (IsDirectBinding) {
				Messaging.void_objc_msgSend (this.Handle, selUpdateStateHandle);
			} else {
				Messaging.void_objc_msgSendSuper (this.SuperHandle, selUpdateStateHandle);
			}
		}
		#endregion
		#region Properties

		/// <summary>
		/// Holds a managed reference to the delegate last read or written, so its wrapper stays
		/// reachable while this object is. Dispose clears it.
		/// </summary>
		object __mt_Delegate_var;
		public virtual NSObject Delegate {
			[Export ("delegate")]
			get {
				NSObject ret;
				if (IsDirectBinding) {
					// Runtime.GetNSObject maps the returned native handle to its managed wrapper.
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSend (this.Handle, selDelegateHandle));
				} else {
					ret = Runtime.GetNSObject (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selDelegateHandle));
				}
				// Each read overwrites the kept reference with whatever the native side returns
				// now, so it follows changes made natively.
				__mt_Delegate_var = ret;
				return ret;
			}
			[Export ("setDelegate:")]
			set {
				// A null value throws, so this setter cannot clear the delegate.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetDelegate_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetDelegate_Handle, value.Handle);
				}
				// Stored only after the native setter returns, so a failed send leaves the
				// previous reference in place.
				__mt_Delegate_var = value;
			}
		}

		/// <summary>
		/// Write-only: it sends a bool through setDesplayleftDays: and has no getter. The value set
		/// cannot be read back through this wrapper.
		/// </summary>
		public virtual bool DesplayleftDays {
			[Export ("setDesplayleftDays:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDesplayleftDays_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDesplayleftDays_Handle, value);
				}
			}
		}

		/// <summary>
		/// Also write-only, sending a bool through setDesplayLetfTimes:, exactly like the property
		/// above.
		/// </summary>
		public virtual bool DesplayLetfTimes {
			[Export ("setDesplayLetfTimes:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetDesplayLetfTimes_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetDesplayLetfTimes_Handle, value);
				}
			}
		}

		/// <summary>
		/// Same role as __mt_Delegate_var, for the window exposed by FirstWindow.
		/// </summary>
		object __mt_FirstWindow_var;
		public virtual NSWindow FirstWindow {
			[Export ("firstWindow")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					// The generic GetNSObject form returns the handle's wrapper as an NSWindow.
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selFirstWindowHandle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selFirstWindowHandle));
				}
				__mt_FirstWindow_var = ret;
				return ret;
			}
			[Export ("setFirstWindow:")]
			set {
				// As with Delegate, null is refused before any message is sent.
				if (value == null)
					throw new ArgumentNullException ("value");
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_IntPtr (this.Handle, selSetFirstWindow_Handle, value.Handle);
				} else {
					Messaging.void_objc_msgSendSuper_IntPtr (this.SuperHandle, selSetFirstWindow_Handle, value.Handle);
				}
				__mt_FirstWindow_var = value;
			}
		}

		/// <summary>
		/// Read-only. It sends helpOnlineURL and converts the returned native string handle to a
		/// managed string without caching it.
		/// </summary>
		public virtual string HelpOnlineURL {
			[Export ("helpOnlineURL")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selHelpOnlineURLHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selHelpOnlineURLHandle));
				}
			}
		}

		/// <summary>
		/// The managed name differs from the selectors: isForLaunch is the getter and
		/// setIsForLaunch: is the setter. Both carry a bool, and neither keeps a managed copy.
		/// </summary>
		public virtual bool IsForlaunch {
			[Export ("isForLaunch")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selIsForLaunchHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsForLaunchHandle);
				}
			}
			[Export ("setIsForLaunch:")]
			set {
				if (IsDirectBinding) {
					Messaging.void_objc_msgSend_bool (this.Handle, selSetIsForLaunch_Handle, value);
				} else {
					Messaging.void_objc_msgSendSuper_bool (this.SuperHandle, selSetIsForLaunch_Handle, value);
				}
			}
		}

		/// <summary>
		/// Read-only bool from isRegisting. Each access asks the native object again, so
		/// consecutive reads can differ.
		/// </summary>
		public virtual bool IsRegisting {
			[Export ("isRegisting")]
			get {
				if (IsDirectBinding) {
					return Messaging.bool_objc_msgSend (this.Handle, selIsRegistingHandle);
				} else {
					return Messaging.bool_objc_msgSendSuper (this.SuperHandle, selIsRegistingHandle);
				}
			}
		}

		/// <summary>
		/// Keeps the last window returned by launchWnd. There is no setter, so only the getter
		/// updates it.
		/// </summary>
		object __mt_LaunchWnd_var;
		public virtual NSWindow LaunchWnd {
			[Export ("launchWnd")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selLaunchWndHandle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selLaunchWndHandle));
				}
				// Overwritten on every read, so it always matches the most recent result,
				// including a null one.
				__mt_LaunchWnd_var = ret;
				return ret;
			}
		}

		/// <summary>
		/// Same pattern as LaunchWnd, for the regWnd getter.
		/// </summary>
		object __mt_RegWnd_var;
		public virtual NSWindow RegWnd {
			[Export ("regWnd")]
			get {
				NSWindow ret;
				if (IsDirectBinding) {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSend (this.Handle, selRegWndHandle));
				} else {
					ret = Runtime.GetNSObject<NSWindow> (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selRegWndHandle));
				}
				__mt_RegWnd_var = ret;
				return ret;
			}
		}

		/// <summary>
		/// Read-only, like HelpOnlineURL. It sends supportURL and returns the converted string.
		/// </summary>
		public virtual string SupportURL {
			[Export ("supportURL")]
			get {
				if (IsDirectBinding) {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSend (this.Handle, selSupportURLHandle));
				} else {
					return NSString.FromHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, selSupportURLHandle));
				}
			}
		}
		#endregion

		/// <summary>
		/// Lets the base class release the native object first, then decides whether to drop the
		/// managed references kept by the properties.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
			// The kept references are cleared only when the base call has left Handle at zero. For
			// example, an explicit Dispose() that detaches the handle clears all four fields,
			// while a call that leaves a nonzero handle keeps them.
			if (Handle == IntPtr.Zero) {
				__mt_Delegate_var = null;
				__mt_FirstWindow_var = null;
				__mt_LaunchWnd_var = null;
				__mt_RegWnd_var = null;
			}
		}
	}
}
