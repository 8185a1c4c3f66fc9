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
	static class ZHJ
	{
		internal static readonly Assembly a = typeof (ZHJ).Assembly;

		public static IntPtr I (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector);
		}

		public static IntPtr Z (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector);
		}

		public static IntPtr I (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr Z (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector, arg1);
		}

		public static bool I (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return LibObjc.objc_msgSend<bool> (receiver, selector, arg1, arg2);
		}

		public static bool Z (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return LibObjc.objc_msgSendSuper<bool> (super, selector, arg1, arg2);
		}

		public static void I (IntPtr receiver, IntPtr selector, int arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void Z (IntPtr super, IntPtr selector, int arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void I (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void Z (IntPtr super, IntPtr selector, int arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static bool AB (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<bool> (receiver, selector);
		}

		public static bool BB (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<bool> (super, selector);
		}

		public static int ap (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<int> (receiver, selector);
		}

		public static int aq (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<int> (super, selector);
		}

		public static void ar (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void au (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static int at (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSend<int> (receiver, selector, arg1);
		}

		public static int av (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSendSuper<int> (super, selector, arg1);
		}

		public static void aw (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void ax (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}
	}
}
