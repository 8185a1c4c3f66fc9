/*
 * Binds an Objective-C registration delegate as a MonoMac model class, exporting selectors for
 * registration status, email, serial, remaining count and days, and registering with an email and
 * serial. Every exported method throws in the base, so subclasses must override each one.
 */
using System;
using System.ComponentModel;
using MonoMac.ObjCRuntime;
using MonoMac.Foundation;

namespace A
{
	internal class AssemblyInfoAttribute : Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
	[Model]
	[Register("RegisterCtlDelegate", true)]
	public class RegisterCtlDelegate : NSObject
	{
		[Export("init")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public RegisterCtlDelegate() : base(NSObjectFlag.Empty)
		{
			// This is true only when the runtime type's assembly equals JIJ.a, so subclasses from
			// other assemblies send init through SuperHandle instead.
			IsDirectBinding = GetType().Assembly == JIJ.a;
			if (IsDirectBinding)
			{
				InitializeHandle(JIJ.I(Handle, Selector.Init), NIJ.I(1));
			}
			else
			{
				InitializeHandle(JIJ.Z(this.SuperHandle, Selector.Init), NIJ.I(1));
			}
		}
		[Export("initWithCoder:")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public RegisterCtlDelegate(NSCoder coder) : base(NSObjectFlag.Empty)
		{
			// Archived instances cannot be restored; any initWithCoder: call fails here.
			throw new InvalidOperationException(NIJ.I(10));
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public RegisterCtlDelegate(NSObjectFlag flag) : base(flag)
		{
			// Wraps a native object without sending init.
			IsDirectBinding = GetType().Assembly == JIJ.a;
		}
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public RegisterCtlDelegate(IntPtr handle) : base(handle)
		{
			IsDirectBinding = GetType().Assembly == JIJ.a;
		}
		[Export("isRegistered")]
		public virtual bool IsRegistered()
		{
			// A subclass that calls base here fails at once, so each override must supply its own
			// result.
			throw new You_Should_Not_Call_base_In_This_Method();
		}
		[Export("regEmail")]
		public virtual string RegEmail()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
		[Export("regSN")]
		public virtual string RegSN()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
		[Export("remainCount")]
		public virtual int RemainCount()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
		[Export("remainDays")]
		public virtual int RemainDays()
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
		[Export("registerEmail:sn:")]
		public virtual bool RegisterEmail(string email, string sn)
		{
			throw new You_Should_Not_Call_base_In_This_Method();
		}
	}
}
