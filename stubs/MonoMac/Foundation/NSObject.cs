// Stands in for the MonoMac library's MonoMac.Foundation.NSObject: the managed peer of an object
// handle in the managed Objective-C runtime (LibObjc).
using System;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	public delegate void NSAction ();

	public class NSObjectFlag
	{
		public static readonly NSObjectFlag Empty = null;
	}

	[Register ("NSCoder", true)]
	public class NSCoder : NSObject
	{
		public NSCoder (IntPtr handle) : base (handle)
		{
		}
	}

	public class You_Should_Not_Call_base_In_This_Method : Exception
	{
	}

	[Register ("NSObject", true)]
	public class NSObject : IDisposable
	{
		static readonly IntPtr class_ptr = Class.GetHandle ("NSObject");

		IntPtr handle;

		/// <summary>Allocates an object of this type's class and sends it init.</summary>
		[Export ("init")]
		public NSObject ()
		{
			Alloc ();
			InitializeHandle (LibObjc.objc_msgSend<IntPtr> (handle, Selector.Init), "init");
		}

		/// <summary>Allocates only; the caller sends the init it wants and hands the result to InitializeHandle.</summary>
		public NSObject (NSObjectFlag x)
		{
			Alloc ();
		}

		/// <summary>Wraps an existing object, which it retains until disposed.</summary>
		public NSObject (IntPtr handle)
		{
			this.handle = handle;
			LibObjc.Retain (handle);
			LibObjc.Attach (handle, this);
		}

		void Alloc ()
		{
			handle = LibObjc.objc_msgSend<IntPtr> (LibObjc.GetClass (GetType ()), Selector.GetHandle ("alloc"));
			LibObjc.Attach (handle, this);
		}

		public IntPtr Handle {
			get { return handle; }
		}

		/// <summary>The class of this object (NSObject's for a released one).</summary>
		public virtual IntPtr ClassHandle {
			get {
				IntPtr cls = LibObjc.ClassOf (handle);
				return cls == IntPtr.Zero ? class_ptr : cls;
			}
		}

		/// <summary>Messages sent to this handle go to the native class, past managed overrides.</summary>
		public IntPtr SuperHandle {
			get { return LibObjc.SuperOf (handle); }
		}

		protected bool IsDirectBinding { get; set; }

		protected void InitializeHandle (IntPtr handle, string initSelector)
		{
			if (handle == IntPtr.Zero)
				throw new Exception ("Could not initialize an instance of the type '" + GetType () + "': the native '" + initSelector + "' method returned nil.");
			if (handle != this.handle) {
				LibObjc.Detach (this.handle, this);
				this.handle = handle;
				LibObjc.Attach (handle, this);
			}
		}

		/// <summary>The Foundation object for a value: itself, an NSString for a string, an NSNumber for a number or bool.</summary>
		public static NSObject FromObject (object obj)
		{
			return NSDictionary.FromObject (obj);
		}

		public NSObject Retain ()
		{
			LibObjc.Retain (handle);
			return this;
		}

		public void Release ()
		{
			LibObjc.Release (handle);
		}

		public void InvokeOnMainThread (NSAction action)
		{
			MainLoop.Invoke (action, true);
		}

		public void BeginInvokeOnMainThread (NSAction action)
		{
			MainLoop.Invoke (action, false);
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>Releases the object and clears the handle.</summary>
		protected virtual void Dispose (bool disposing)
		{
			if (handle == IntPtr.Zero)
				return;
			LibObjc.Detach (handle, this);
			LibObjc.Release (handle);
			handle = IntPtr.Zero;
		}
	}
}
