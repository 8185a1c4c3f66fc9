using System;
using System.ComponentModel;
using MonoMac.Foundation;
using MonoMac.AppKit;
using MonoMac.ObjCRuntime;
using Transface_Main;
using MobileTrans;

namespace MobileTrans.UI
{
	/// <summary>
	/// A native Objective-C class.
	/// </summary>
	/// <remarks>in current version, we export all methods as static, because some methods are declared as static</remarks>
	[Register("TunesUtils", true)]
	public class TunesUtils : NSObject
	{
		#region Constants
		/// <summary>
		/// Selector names as the Objective-C runtime sees them; each must match the native method
		/// name exactly, or the message send fails at run time.
		/// </summary>
		const string selCloseiTunesAutoSync = "closeiTunesAutoSync";
		const string selIsiTunesAutoSyncOpened = "isiTunesAutoSyncOpened";
		const string selOpeniTunesAutoSync = "openiTunesAutoSync";

		/// <summary>
		/// Selector handles are resolved once, when the type first loads, so each call sends a
		/// cached pointer instead of looking up the name again.
		/// </summary>
		static readonly IntPtr selCloseiTunesAutoSyncHandle = Selector.GetHandle ("closeiTunesAutoSync");
		static readonly IntPtr selIsiTunesAutoSyncOpenedHandle = Selector.GetHandle ("isiTunesAutoSyncOpened");
		static readonly IntPtr selOpeniTunesAutoSyncHandle = Selector.GetHandle ("openiTunesAutoSync");
		
		/// <summary>
		/// Handle of the native class registered as "TunesUtils"; every static binding below sends
		/// its message to this class, not to an instance.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("TunesUtils");
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initialize a new instance of the <see cref="MobileTrans.UI.TunesUtils"/> using the
		/// alloc/init pattern as create an Objective-C NSObject instance (with SubClass's class name).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TunesUtils () : base (NSObjectFlag.Empty)
		{
			// Direct binding holds only when this exact type lives in the binding assembly; a
			// managed subclass from elsewhere must route init through the superclass.
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
			if (IsDirectBinding)
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			else
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
		}
		
		/// <summary>
		/// Decoding from an archive is refused outright, so an instance can never be rebuilt from a
		/// coder.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]			
		public TunesUtils (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}
		
		/// <summary>
		/// Initialize a new instance of the <see cref="MobileTrans.UI.TunesUtils"/> object.
		/// </summary>
		/// <param name="t">A NSObjectFlag value.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TunesUtils (NSObjectFlag t) : base (t)
		{
			// Wraps a native object without sending init; the caller owns the handle setup.
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileTrans.UI.TunesUtils"/> object.
		/// </summary>
		/// <param name="handle">An unmanaged Objective-C object pointer.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TunesUtils (IntPtr handle) : base (handle)
		{
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
		}		
		#endregion
		
		#region Properties
		/// <summary>
		/// Reports the registered native class so the runtime maps instances to "TunesUtils".
		/// </summary>
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}
		#endregion
		
		#region MonoMac Method Bindings

		/// <summary>
		/// Turns off the music player's automatic device sync through the native class method.
		/// </summary>
		[Export ("closeiTunesAutoSync")]
		public static void CloseiTunesAutoSync ()
		{
			Messaging.void_objc_msgSend (class_ptr, selCloseiTunesAutoSyncHandle);
		}
		
		/// <summary>
		/// True when the native side reports automatic sync as switched on.
		/// </summary>
		[Export ("isiTunesAutoSyncOpened")]
		public static bool IsiTunesAutoSyncOpened ()
		{
			return Messaging.bool_objc_msgSend (class_ptr, selIsiTunesAutoSyncOpenedHandle);
		}
		/// <summary>
		/// Switches automatic sync back on; pairs with CloseiTunesAutoSync.
		/// </summary>
		[Export ("openiTunesAutoSync")]
		public static void OpeniTunesAutoSync ()
		{
			Messaging.void_objc_msgSend (class_ptr, selOpeniTunesAutoSyncHandle);
		}
		#endregion
	}
}
