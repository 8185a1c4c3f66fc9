namespace Product.Registration {
	[global::MonoMac.Foundation.Register("RegisterCtlDelegate", true)]
	[global::MonoMac.Foundation.Model]
	public class RegisterCtlDelegate : global::MonoMac.Foundation.NSObject {
		
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::MonoMac.Foundation.Export ("init")]
		public RegisterCtlDelegate () : base (global::MonoMac.Foundation.NSObjectFlag.Empty)
		{
			IsDirectBinding = GetType ().Assembly == Registration_new.Messaging.this_assembly;
			if (IsDirectBinding) {
				InitializeHandle (Registration_new.Messaging.IntPtr_objc_msgSend (Handle, global::MonoMac.ObjCRuntime.Selector.Init), "init");
			} else {
				InitializeHandle (Registration_new.Messaging.IntPtr_objc_msgSendSuper (SuperHandle, global::MonoMac.ObjCRuntime.Selector.Init), "init");
			}
		}
		
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		[global::MonoMac.Foundation.Export ("initWithCoder:")]
		public RegisterCtlDelegate (global::MonoMac.Foundation.NSCoder coder) : base (global::MonoMac.Foundation.NSObjectFlag.Empty)
		{
			throw new global::System.InvalidOperationException ("Type does not conform to NSCoding");
		}
		
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public RegisterCtlDelegate (global::MonoMac.Foundation.NSObjectFlag t) : base (t)
		{
			IsDirectBinding = GetType ().Assembly == Registration_new.Messaging.this_assembly;
		}
		
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public RegisterCtlDelegate (global::System.IntPtr handle) : base (handle)
		{
			IsDirectBinding = GetType ().Assembly == Registration_new.Messaging.this_assembly;
		}
		
		[global::MonoMac.Foundation.Export ("isRegistered")]
		public virtual bool IsRegistered ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
		
		[global::MonoMac.Foundation.Export ("regEmail")]
		public virtual string RegEmail ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
		
		[global::MonoMac.Foundation.Export ("regSN")]
		public virtual string RegSN ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
		
		[global::MonoMac.Foundation.Export ("remainCount")]
		public virtual int RemainCount ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
		
		[global::MonoMac.Foundation.Export ("remainDays")]
		public virtual int RemainDays ()
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
		
		[global::MonoMac.Foundation.Export ("registerEmail:sn:")]
		public virtual bool Sn (string email, string sn)
		{
			throw new global::MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method ();
		}
	}
}
