// Stands in for the MonoMac library's MonoMac.Foundation.NSString: an object handle that holds a
// managed string.
using System;
using MonoMac.ObjCRuntime;

namespace MonoMac.Foundation
{
	[Register ("NSString", true)]
	public class NSString : NSObject
	{
		public NSString (string str) : base (NSObjectFlag.Empty)
		{
			if (str == null)
				throw new ArgumentNullException ("str");
			LibObjc.SetValue (Handle, str);
		}

		public NSString (IntPtr handle) : base (handle)
		{
		}

		public override string ToString ()
		{
			return FromHandle (Handle);
		}

		public static implicit operator string (NSString str)
		{
			return str == null ? null : str.ToString ();
		}

		public static explicit operator NSString (string str)
		{
			return str == null ? null : new NSString (str);
		}

		/// <summary>A new string object owned by the caller, who hands it to ReleaseNative; zero for null.</summary>
		public static IntPtr CreateNative (string str)
		{
			return str == null ? IntPtr.Zero : new NSString (str).Handle;
		}

		public static void ReleaseNative (IntPtr handle)
		{
			NSObject o = LibObjc.ManagedOf (handle);
			if (o != null)
				o.Dispose ();
			else
				LibObjc.Release (handle);
		}

		public static string FromHandle (IntPtr handle)
		{
			object value = LibObjc.ValueOf (handle);
			return value == null ? null : value.ToString ();
		}
	}
}
