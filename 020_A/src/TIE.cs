using System;
using System.Reflection;
using MonoMac.ObjCRuntime;

namespace A
{
	/// <summary>
	/// The binding's messaging class (its name obfuscated, as are its overloads): each sends
	/// objc_msgSend (or objc_msgSendSuper) with one argument shape, handed on to the Objective-C
	/// runtime.
	/// </summary>
	static class TIE
	{
		internal static readonly Assembly a = typeof (TIE).Assembly;

		public static IntPtr I (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector);
		}

		public static IntPtr Z (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector);
		}

		public static void I (IntPtr receiver, IntPtr selector, bool arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void Z (IntPtr super, IntPtr selector, bool arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static bool I (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, int arg5)
		{
			return LibObjc.objc_msgSend<bool> (receiver, selector, arg1, arg2, arg3, arg4, arg5);
		}

		public static bool Z (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4, int arg5)
		{
			return LibObjc.objc_msgSendSuper<bool> (super, selector, arg1, arg2, arg3, arg4, arg5);
		}

		public static void AB (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void BB (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static IntPtr AB (IntPtr receiver, IntPtr selector, IntPtr arg1, int arg2, int arg3)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1, arg2, arg3);
		}

		public static IntPtr BB (IntPtr super, IntPtr selector, IntPtr arg1, int arg2, int arg3)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector, arg1, arg2, arg3);
		}

		public static int at (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<int> (receiver, selector);
		}

		public static int aw (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<int> (super, selector);
		}

		public static bool au (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<bool> (receiver, selector);
		}

		public static bool ax (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<bool> (super, selector);
		}

		public static void av (IntPtr receiver, IntPtr selector)
		{
			LibObjc.objc_msgSend (receiver, selector);
		}

		public static void ay (IntPtr super, IntPtr selector)
		{
			LibObjc.objc_msgSendSuper (super, selector);
		}

		public static void az (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void ba (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}
	}
}
