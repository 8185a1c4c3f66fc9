// Stands in for the MonoMac library's MonoMac.ObjCRuntime.Class: an Objective-C class handle,
// looked up in the managed runtime (LibObjc).
using System;

namespace MonoMac.ObjCRuntime
{
	public class Class
	{
		public Class (IntPtr handle)
		{
			Handle = handle;
		}

		public IntPtr Handle { get; private set; }

		public string Name {
			get { return LibObjc.GetClassName (Handle); }
		}

		/// <summary>Zero when no class of that name is registered, as objc_getClass answers nil.</summary>
		public static IntPtr GetHandle (string name)
		{
			return LibObjc.GetClass (name);
		}
	}
}
