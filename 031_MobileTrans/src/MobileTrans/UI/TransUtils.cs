/*
 * Wraps a native Objective-C class registered as TransUtils. Each public static method sends one
 * message to the native class object (class_ptr), using a selector handle looked up once when the
 * type is first used, and hands back the native result. Managed strings are copied into temporary
 * native NSStrings for the call and released after it, and returned NSStrings are converted back
 * to managed strings. Instances can be created through init or from an existing handle, but every
 * exported operation is a class method, so callers need no instance.
 */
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
	[Register("TransUtils", true)]
	public class TransUtils : NSObject
	{
		#region Constants
		/// <summary>
		/// Text forms of the selectors; each must match the string in the Selector.GetHandle call
		/// and Export attribute of the same name, since the native side answers only to that exact
		/// selector.
		/// </summary>
		const string selAddingPercentEncoding_ = "addingPercentEncoding:";
		const string selAutoSaveUpdateReserve = "autoSaveUpdateReserve";
		const string selOsVersionBugFix = "osVersionBugFix";
		const string selOsVersionMajor = "osVersionMajor";
		const string selOsVersionMinor = "osVersionMinor";
		const string selRemovingPercentEncoding_ = "removingPercentEncoding:";
		const string selRunOneInstance = "runOneInstance";
		const string selWarnRegistrationExitApplication_ = "warnRegistration:exitApplication:";

		/// <summary>
		/// Resolved once during type initialization, so later calls send messages without looking
		/// up a selector by name.
		/// </summary>
		static readonly IntPtr selAddingPercentEncoding_Handle = Selector.GetHandle ("addingPercentEncoding:");
		static readonly IntPtr selAutoSaveUpdateReserveHandle = Selector.GetHandle ("autoSaveUpdateReserve");
		static readonly IntPtr selOsVersionBugFixHandle = Selector.GetHandle ("osVersionBugFix");
		static readonly IntPtr selOsVersionMajorHandle = Selector.GetHandle ("osVersionMajor");
		static readonly IntPtr selOsVersionMinorHandle = Selector.GetHandle ("osVersionMinor");
		static readonly IntPtr selRemovingPercentEncoding_Handle = Selector.GetHandle ("removingPercentEncoding:");
		static readonly IntPtr selRunOneInstanceHandle = Selector.GetHandle ("runOneInstance");
		static readonly IntPtr selWarnRegistrationExitApplication_Handle = Selector.GetHandle ("warnRegistration:exitApplication:");

		/// <summary>
		/// Every static method below sends to this class handle, so the messages are class
		/// messages, not instance messages.
		/// </summary>
		static readonly IntPtr class_ptr = Class.GetHandle ("TransUtils");
		#endregion
		
		#region Constructors
		/// <summary>
		/// Initialize a new instance of the <see cref="MobileTrans.UI.TransUtils"/> using the
		/// alloc/init pattern as create an Objective-C NSObject instance (with SubClass's class name).
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("init")]
		public TransUtils () : base (NSObjectFlag.Empty)
		{
			// Compares the instance's assembly with Messaging.this_assembly. When they match, init
			// is sent straight to the object; otherwise it goes through objc_msgSendSuper to the
			// superclass implementation, as for a managed subclass defined in another assembly.
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
			if (IsDirectBinding)
				InitializeHandle (Messaging.IntPtr_objc_msgSend (this.Handle, Selector.Init), "init");
			else
				InitializeHandle (Messaging.IntPtr_objc_msgSendSuper (this.SuperHandle, Selector.Init), "init");
		}
		
		/// <summary>
		/// Creating this class from an archive through initWithCoder: always throws, so instances
		/// cannot be decoded.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Export ("initWithCoder:")]			
		public TransUtils (NSCoder coder) : base (NSObjectFlag.Empty)
		{
			throw new InvalidOperationException ("Type does not conform to NSCoding");
		}
		
		/// <summary>
		/// Initialize a new instance of the <see cref="MobileTrans.UI.TransUtils"/> object.
		/// </summary>
		/// <param name="t">A NSObjectFlag value.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransUtils (NSObjectFlag t) : base (t)
		{
			// Only records the binding mode; no native init is sent, so whoever uses this
			// constructor does the native initialization.
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="MobileTrans.UI.TransUtils"/> object.
		/// </summary>
		/// <param name="handle">An unmanaged Objective-C object pointer.</param>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TransUtils (IntPtr handle) : base (handle)
		{
			// Adopts an existing native object pointer; no init message is sent.
			IsDirectBinding = this.GetType().Assembly == Messaging.this_assembly;
		}		
		#endregion
		
		#region Properties
		/// <summary>
		/// Reports the native class handle so the runtime treats managed instances as TransUtils.
		/// </summary>
		public override IntPtr ClassHandle {
			get { return class_ptr; }
		}
		#endregion

		#region Class Methods
		[Export ("addingPercentEncoding:")]
		public static string AddingPercentEncoding (string urlstr)
		{
			// The temporary native copy is released only after FromHandle has read the result, so
			// the argument stays valid for the whole native call.
			IntPtr intPtr_urlstr = NSString.CreateNative (urlstr);
			string val = NSString.FromHandle (Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selAddingPercentEncoding_Handle, intPtr_urlstr));
			NSString.ReleaseNative (intPtr_urlstr);
			return val;
		}

		[Export ("autoSaveUpdateReserve")]
		public static bool AutoSaveUpdateReserve ()
		{
			// The native class method's Boolean answer is returned as is, with no managed
			// conversion.
			return Messaging.bool_objc_msgSend (class_ptr, selAutoSaveUpdateReserveHandle);
		}

		[Export ("osVersionBugFix")]
		public static int MacOSXVersionBugFix ()
		{
			// Each of the three osVersion methods returns one int straight from the native class,
			// with no managed adjustment.
			return Messaging.int_objc_msgSend (class_ptr, selOsVersionBugFixHandle);
		}

		[Export ("osVersionMajor")]
		public static int MacOSXVersionMajor ()
		{
			return Messaging.int_objc_msgSend (class_ptr, selOsVersionMajorHandle);
		}

		[Export ("osVersionMinor")]
		public static int MacOSXVersionMinor ()
		{
			return Messaging.int_objc_msgSend (class_ptr, selOsVersionMinorHandle);
		}

		[Export ("removingPercentEncoding:")]
		public static string RemovingPercentEncoding (string urlstr)
		{
			// Same create, send, read and release sequence as AddingPercentEncoding, using the
			// removingPercentEncoding: selector.
			IntPtr intPtr_urlstr = NSString.CreateNative (urlstr);
			string val = NSString.FromHandle (Messaging.IntPtr_objc_msgSend_IntPtr (class_ptr, selRemovingPercentEncoding_Handle, intPtr_urlstr));
			NSString.ReleaseNative (intPtr_urlstr);
			return val;
		}

		[Export ("runOneInstance")]
		public static void RunOneInstance ()
		{
			// A no-argument class message; any effect happens on the native side.
			Messaging.void_objc_msgSend (class_ptr, selRunOneInstanceHandle);
		}

		[Export ("warnRegistration:exitApplication:")]
		public static void WarnRegistration (string message, bool bExitApplication)
		{
			// Unlike the two percent-encoding methods, this one checks its string argument and
			// throws before any native string is created.
			if (message == null)
				throw new ArgumentNullException ("message");
			IntPtr intPtr_message = NSString.CreateNative (message);
			// The bool goes through as the second selector argument, and the native message string
			// is released after the call returns.
			Messaging.void_objc_msgSend_IntPtr_bool (class_ptr, selWarnRegistrationExitApplication_Handle, intPtr_message, bExitApplication);
			NSString.ReleaseNative (intPtr_message);
		}
		#endregion
	}
}
