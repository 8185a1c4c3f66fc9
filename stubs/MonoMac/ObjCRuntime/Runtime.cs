// Stands in for the MonoMac library's MonoMac.ObjCRuntime.Runtime: maps an object handle back to
// its managed NSObject, wrapping it in the type of its class when it has none yet.
using System;
using System.Reflection;
using MonoMac.Foundation;

namespace MonoMac.ObjCRuntime
{
	public static class Runtime
	{
		public static NSObject GetNSObject (IntPtr ptr)
		{
			return GetNSObject (ptr, typeof (NSObject));
		}

		public static T GetNSObject<T> (IntPtr ptr) where T : NSObject
		{
			return (T) GetNSObject (ptr, typeof (T));
		}

		internal static NSObject GetNSObject (IntPtr ptr, Type type)
		{
			if (ptr == IntPtr.Zero)
				return null;
			NSObject o = LibObjc.ManagedOf (ptr);
			if (o != null && type.IsInstanceOfType (o))
				return o;
			if (type == typeof (NSObject) || type.IsAssignableFrom (LibObjc.ManagedTypeOf (ptr)))
				type = LibObjc.ManagedTypeOf (ptr);
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			return (NSObject) Activator.CreateInstance (type, flags, null, new object [] { ptr }, null);
		}
	}
}
