namespace Registration
{
	using System;
	using System.ComponentModel;
	using System.CodeDom.Compiler;

	using MonoMac.Foundation;
	using MonoMac.AppKit;
	using MonoMac.ObjCRuntime;

	[Register ("RegisterCtl", true)]
	public partial class RegisterCtl : NSObject
	{
		#region Fields
		object delegateRef;
		object firstWindowRef;
		object launchWndRef;
		object regWndRef;
		#endregion

		#region Constructors
		[EditorBrowsable (EditorBrowsableState.Never)]
		[Export ("init")]
		public RegisterCtl ()
			: base (NSObjectFlag.Empty)
		{
			IsDirectBinding = PIJ.I (this.GetType ().Assembly, JIJ.a);
			if (IsDirectBinding) {
				InitializeHandle (JIJ.I (this.Handle, global::MonoMac.ObjCRuntime.Selector.Init), StringTable.Get (1));
			} else {
				InitializeHandle (JIJ.Z (this.SuperHandle, global::MonoMac.ObjCRuntime.Selector.Init), StringTable.Get (1));
			}
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		[Export ("initWithCoder:")]
		public RegisterCtl (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new System.InvalidOperationException (StringTable.Get (10));
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public RegisterCtl (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = PIJ.I (this.GetType ().Assembly, JIJ.a);
		}

		[EditorBrowsable (EditorBrowsableState.Never)]
		public RegisterCtl (IntPtr handle) : base (handle)
		{
			IsDirectBinding = PIJ.I (this.GetType ().Assembly, JIJ.a);
		}
		#endregion

		#region Selectors
		const string selClickBuyURL_ = "clickBuyURL:";
		const string selClickCustomerServiceURL_ = "clickCustomerServiceURL:";
		const string selClickHelpOnlineURL_ = "clickHelpOnlineURL:";
		const string selClickHomePageURL_ = "clickHomePageURL:";
		const string selClickProductPageURL_ = "clickProductPageURL:";
		const string selClickSupportURL_ = "clickSupportURL:";
		const string selClickSurveyURL_ = "clickSurveyURL:";
		const string selDelegate = "delegate";
		const string selFirstWindow = "firstWindow";
		const string selHelpOnlineURL = "helpOnlineURL";
		const string selIsForLaunch = "isForLaunch";
		const string selIsRegisting = "isRegisting";
		const string selIsTrialClicked = "isTrialClicked";
		const string selJumpCBS = "jumpCBS";
		const string selLaunchWnd = "launchWnd";
		const string selOpenCustom1URL_ = "openCustom1URL:";
		const string selOpenCustom2URL_ = "openCustom2URL:";
		const string selOpenCustom3URL_ = "openCustom3URL:";
		const string selOpenCustom4URL_ = "openCustom4URL:";
		const string selOpenCustom5URL_ = "openCustom5URL:";
		const string selRegWnd = "regWnd";
		const string selRunModalWindow = "runModalWindow";
		const string selSetDelegate_ = "setDelegate:";
		const string selSetDesplayleftDays_ = "setDesplayleftDays:";
		const string selSetDesplayLetfTimes_ = "setDesplayLetfTimes:";
		const string selSetFirstWindow_ = "setFirstWindow:";
		const string selSetIsForLaunch_ = "setIsForLaunch:";
		const string selShowAbout_ = "showAbout:";
		const string selShowRegister_ = "showRegister:";
		const string selShowRegisterSheet_ = "showRegisterSheet:";
		const string selSupportURL = "supportURL";
		const string selUpdateState = "updateState";

		static readonly IntPtr selClickBuyURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (101));

		static readonly IntPtr selClickCustomerServiceURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (126));

		static readonly IntPtr selClickHelpOnlineURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (175));

		static readonly IntPtr selClickHomePageURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (214));

		static readonly IntPtr selClickProductPageURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (249));

		static readonly IntPtr selClickSupportURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (290));

		static readonly IntPtr selClickSurveyURL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (323));

		static readonly IntPtr selDelegateHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (354));

		static readonly IntPtr selFirstWindowHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (371));

		static readonly IntPtr selHelpOnlineURLHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (394));

		static readonly IntPtr selIsForLaunchHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (421));

		static readonly IntPtr selIsRegistingHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (444));

		static readonly IntPtr selIsTrialClickedHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (467));

		static readonly IntPtr selJumpCBSHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (496));

		static readonly IntPtr selLaunchWndHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (511));

		static readonly IntPtr selOpenCustom1URL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (530));

		static readonly IntPtr selOpenCustom2URL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (561));

		static readonly IntPtr selOpenCustom3URL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (592));

		static readonly IntPtr selOpenCustom4URL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (623));

		static readonly IntPtr selOpenCustom5URL_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (654));

		static readonly IntPtr selRegWndHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (685));

		static readonly IntPtr selRunModalWindowHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (698));

		static readonly IntPtr selSetDelegate_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (727));

		static readonly IntPtr selSetDesplayleftDays_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (752));

		static readonly IntPtr selSetDesplayLetfTimes_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (791));

		static readonly IntPtr selSetFirstWindow_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (832));

		static readonly IntPtr selSetIsForLaunch_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (863));

		static readonly IntPtr selShowAbout_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (894));

		static readonly IntPtr selShowRegisterHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (915));

		static readonly IntPtr selShowRegisterSheet_Handle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (942));

		static readonly IntPtr selSupportURLHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (979));

		static readonly IntPtr selUpdateStateHandle = global::MonoMac.ObjCRuntime.Selector.GetHandle (StringTable.Get (1000));
		#endregion

		#region Custom marshaller support
		static readonly IntPtr class_ptr = global::MonoMac.ObjCRuntime.Class.GetHandle (StringTable.Get (1023));
		public override IntPtr ClassHandle { get { return class_ptr; } }
		#endregion
		#region Properties
		public virtual NSObject Delegate {
			[Export ("delegate")]
			get {
				object ret;
				if (this.IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject (JIJ.I (this.Handle, selDelegateHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject (JIJ.Z (this.SuperHandle, selDelegateHandle));
				}
				delegateRef = ret;
				return (NSObject) ret;
			}
			[Export ("setDelegate:")]
			set {
				if (value == null) {
					throw new ArgumentNullException (StringTable.Get (90));
				}

				if (this.IsDirectBinding) {
					JIJ.bq(this.Handle, selSetDelegate_Handle,                          value.Handle);
				} else {
					JIJ.br(this.SuperHandle, selSetDelegate_Handle,                          value.Handle);
				}
				
				delegateRef = value;
			}
		}

		public virtual bool DesplayleftDays {
			[Export ("setDesplayleftDays:")]
			set {
				if (this.IsDirectBinding) {
					JIJ.I(this.Handle, selSetDesplayleftDays_Handle,                          value);
				} else {
					JIJ.Z(this.SuperHandle, selSetDesplayleftDays_Handle,                          value);
				}
			}
		}

		public virtual bool DesplayLetfTimes {
			[Export ("setDesplayLetfTimes:")]
			set {
				if (this.IsDirectBinding) {
					JIJ.I(this.Handle, selSetDesplayLetfTimes_Handle,                          value);
				} else {
					JIJ.Z(this.SuperHandle, selSetDesplayLetfTimes_Handle,                          value);
				}
			}
		}

		public virtual NSWindow FirstWindow {
			[Export ("firstWindow")]
			get {
				object ret;
				if (this.IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (JIJ.I (this.Handle, selFirstWindowHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (JIJ.Z (this.SuperHandle, selFirstWindowHandle));
				}
				firstWindowRef = ret;
				return (NSWindow) ret;
			}
			[Export ("setFirstWindow:")]
			set {
				if (value == null) {
					throw new ArgumentNullException (StringTable.Get (90));
				}

				if (this.IsDirectBinding) {
					JIJ.bq(this.Handle, selSetFirstWindow_Handle,                          ((NSObject) value).Handle);
				} else {
					JIJ.br(this.SuperHandle, selSetFirstWindow_Handle,                          ((NSObject) value).Handle);
				}
				
				firstWindowRef = value;
			}
		}

		public virtual string HelpOnlineURL {
			[Export ("helpOnlineURL")]
			get {
				if (this.IsDirectBinding) {
					return NSString.FromHandle (JIJ.I (this.Handle, selHelpOnlineURLHandle));
				} else {
					return NSString.FromHandle (JIJ.Z (this.SuperHandle, selHelpOnlineURLHandle));
				}
			}
		}

		public virtual bool IsForlaunch {
			[Export ("isForLaunch")]
			get {
				if (this.IsDirectBinding) {
					return JIJ.AB (this.Handle, selIsForLaunchHandle);
				} else {
					return JIJ.BB (this.SuperHandle, selIsForLaunchHandle);
				}
			}
			[Export ("setIsForLaunch:")]
			set {
				if (this.IsDirectBinding) {
					JIJ.I(this.Handle, selSetIsForLaunch_Handle,                          value);
				} else {
					JIJ.Z(this.SuperHandle, selSetIsForLaunch_Handle,                          value);
				}
			}
		}

		public virtual bool IsRegisting {
			[Export ("isRegisting")]
			get {
				if (this.IsDirectBinding) {
					return JIJ.AB (this.Handle, selIsRegistingHandle);
				} else {
					return JIJ.BB (this.SuperHandle, selIsRegistingHandle);
				}
			}
		}

		public virtual bool isTrialClicked {
			[Export ("isTrialClicked")]
			get {
				if (this.IsDirectBinding) {
					return JIJ.AB (this.Handle, selIsTrialClickedHandle);
				} else {
					return JIJ.BB (this.SuperHandle, selIsTrialClickedHandle);
				}
			}
		}

		public virtual NSWindow LaunchWnd {
			[Export ("launchWnd")]
			get {
				object ret;
				if (this.IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (JIJ.I (this.Handle, selLaunchWndHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (JIJ.Z (this.SuperHandle, selLaunchWndHandle));
				}
				launchWndRef = ret;
				return (NSWindow) ret;
			}
		}

		public virtual NSWindow RegWnd {
			[Export ("regWnd")]
			get {
				object ret;
				if (this.IsDirectBinding) {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (JIJ.I (this.Handle, selRegWndHandle));
				} else {
					ret = global::MonoMac.ObjCRuntime.Runtime.GetNSObject<NSWindow> (JIJ.Z (this.SuperHandle, selRegWndHandle));
				}
				regWndRef = ret;
				return (NSWindow) ret;
			}
		}

		public virtual string SupportURL {
			[Export ("supportURL")]
			get {
				if (this.IsDirectBinding) {
					return NSString.FromHandle (JIJ.I (this.Handle, selSupportURLHandle));
				} else {
					return NSString.FromHandle (JIJ.Z (this.SuperHandle, selSupportURLHandle));
				}
			}
		}
		#endregion

		#region Methods
		[Export ("clickBuyURL:")]
		public virtual void ClickBuyURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickBuyURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickBuyURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("clickCustomerServiceURL:")]
		public virtual void ClickCustomerServiceURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickCustomerServiceURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickCustomerServiceURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("clickHelpOnlineURL:")]
		public virtual void ClickHelpOnlineURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickHelpOnlineURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickHelpOnlineURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("clickHomePageURL:")]
		public virtual void ClickHomePageURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickHomePageURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickHomePageURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("clickProductPageURL:")]
		public virtual void ClickProductPageURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickProductPageURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickProductPageURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("clickSupportURL:")]
		public virtual void ClickSupportURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickSupportURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickSupportURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("clickSurveyURL:")]
		public virtual void ClickSurveyURL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selClickSurveyURL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selClickSurveyURL_Handle,                          oSender.Handle);
			}
		}

		[Export ("jumpCBS")]
		public virtual void JumpCBS ()
		{

			if (this.IsDirectBinding) {
				JIJ.bn(this.Handle, selJumpCBSHandle);
			} else {
				JIJ.bp(this.SuperHandle, selJumpCBSHandle);
			}

		}

		[Export ("openCustom1URL:")]
		public virtual void OpenCustom1URL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selOpenCustom1URL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selOpenCustom1URL_Handle,                          oSender.Handle);
			}
		}

		[Export ("openCustom2URL:")]
		public virtual void OpenCustom2URL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selOpenCustom2URL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selOpenCustom2URL_Handle,                          oSender.Handle);
			}
		}

		[Export ("openCustom3URL:")]
		public virtual void OpenCustom3URL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selOpenCustom3URL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selOpenCustom3URL_Handle,                          oSender.Handle);
			}
		}

		[Export ("openCustom4URL:")]
		public virtual void OpenCustom4URL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selOpenCustom4URL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selOpenCustom4URL_Handle,                          oSender.Handle);
			}
		}

		[Export ("openCustom5URL:")]
		public virtual void OpenCustom5URL (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selOpenCustom5URL_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selOpenCustom5URL_Handle,                          oSender.Handle);
			}
		}

		[Export ("runModalWindow")]
		public virtual void RunModalWindow ()
		{

			if (this.IsDirectBinding) {
				JIJ.bn(this.Handle, selRunModalWindowHandle);} else {
				JIJ.bp(this.SuperHandle, selRunModalWindowHandle);
			}

		}

		[Export ("showAbout:")]
		public virtual void ShowAbout (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selShowAbout_Handle,                          oSender.Handle);
			} else {
				JIJ.br(this.SuperHandle, selShowAbout_Handle,                          oSender.Handle);
			}
		}

		[Export ("showRegister:")]
		public virtual void ShowRegister (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selShowRegisterHandle,                          oSender.Handle);} else {
				JIJ.br(this.SuperHandle, selShowRegisterHandle,                          oSender.Handle);
			}
		}

		[Export ("showRegisterSheet:")]
		public virtual void ShowRegisterSheet (NSObject oSender)
		{
			if (oSender == null) {
				throw new ArgumentNullException (StringTable.Get (77));
			}

			if (this.IsDirectBinding) {
				JIJ.bq(this.Handle, selShowRegisterSheet_Handle,                          oSender.Handle);	} else {
				JIJ.br(this.SuperHandle, selShowRegisterSheet_Handle,                          oSender.Handle);
			}
		}

		[Export ("updateState")]
		public virtual void UpdateState ()
		{

			if (this.IsDirectBinding) {
				JIJ.bn(this.Handle, selUpdateStateHandle);
			} else {
				JIJ.bp(this.SuperHandle, selUpdateStateHandle);
			}

		}
		#endregion
	}
}
