using System;
using System.Reflection;
using MonoMac.ObjCRuntime;

namespace Registration_new
{
	/// <summary>
	/// The binding's messaging class: one method per argument shape of objc_msgSend and
	/// objc_msgSendSuper that the bindings send, each handed on to the Objective-C runtime.
	/// </summary>
	static class Messaging
	{
		internal static readonly Assembly this_assembly = typeof (Messaging).Assembly;

		public static IntPtr IntPtr_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector);
		}

		public static IntPtr IntPtr_objc_msgSendSuper (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1);
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<bool> (receiver, selector);
		}

		public static bool bool_objc_msgSendSuper (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<bool> (super, selector);
		}

		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			LibObjc.objc_msgSend (receiver, selector);
		}

		public static void void_objc_msgSendSuper (IntPtr super, IntPtr selector)
		{
			LibObjc.objc_msgSendSuper (super, selector);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr super, IntPtr selector, bool arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}
	}
}
