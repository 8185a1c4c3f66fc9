// Stands in for the MonoMac library's MonoMac.ObjCRuntime.Selector: a selector handle, one per
// name, from the managed runtime (LibObjc).
using System;

namespace MonoMac.ObjCRuntime
{
	public class Selector
	{
		public static readonly IntPtr Init = GetHandle ("init");

		public Selector (string name)
		{
			Handle = GetHandle (name);
		}

		public IntPtr Handle { get; private set; }

		public static IntPtr GetHandle (string name)
		{
			return LibObjc.GetSelector (name);
		}
	}
}
