/*
 * Binds the native CBSRegCheckerDelegate class, whose instances HelperService.RegCheckDelegate
 * passes to native code by handle. A subclass overrides RegCheckResult to receive an XIE result
 * and a message, while the constructors follow the same init and wrapping paths as HelperService.
 */
using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;

namespace A
{
	[Model]
	[Register("CBSRegCheckerDelegate", true)]
	public class RegCheckerDelegate : NSObject
	{
		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("init")]
		public RegCheckerDelegate () : base (NSObjectFlag.Empty)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
			if (IsDirectBinding) {
				InitializeHandle (TIE.I(this.Handle, Selector.Init), "init");
			} else {
				InitializeHandle (TIE.Z(this.SuperHandle, Selector.Init), "init");
			}
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]
		public RegCheckerDelegate (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("This constructor is not supported");
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public RegCheckerDelegate (NSObjectFlag t) : base (t)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
		}

		[EditorBrowsable (EditorBrowsableState.Advanced)]
		public RegCheckerDelegate (IntPtr handle) : base (handle)
		{
			IsDirectBinding = CJE.I(this.GetType ().Assembly, TIE.a);
		}

		/// <summary>
		/// The base body always throws, so an override must not call base; the class's Model
		/// attribute marks it as meant to be subclassed.
		/// </summary>
		[Export ("RegCheckResult:message:")]
		virtual public void RegCheckResult(XIE result, string message)
		{
			throw new MonoMac.Foundation.You_Should_Not_Call_base_In_This_Method();
		}
	}
}
