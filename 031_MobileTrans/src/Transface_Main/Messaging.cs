using System;
using System.Reflection;
using MonoMac.ObjCRuntime;

namespace Transface_Main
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

		public static IntPtr IntPtr_objc_msgSendSuper_IntPtr_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector, arg1, arg2);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_int (IntPtr super, IntPtr selector, int arg1)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSendSuper_int_IntPtr (IntPtr super, IntPtr selector, int arg1, IntPtr arg2)
		{
			return LibObjc.objc_msgSendSuper<IntPtr> (super, selector, arg1, arg2);
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1, arg2);
		}

		public static IntPtr IntPtr_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1);
		}

		public static IntPtr IntPtr_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			return LibObjc.objc_msgSend<IntPtr> (receiver, selector, arg1, arg2);
		}

		public static bool bool_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<bool> (receiver, selector);
		}

		public static bool bool_objc_msgSendSuper (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<bool> (super, selector);
		}

		public static int int_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			return LibObjc.objc_msgSend<int> (receiver, selector);
		}

		public static int int_objc_msgSendSuper (IntPtr super, IntPtr selector)
		{
			return LibObjc.objc_msgSendSuper<int> (super, selector);
		}

		public static int int_objc_msgSendSuper_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSendSuper<int> (super, selector, arg1);
		}

		public static int int_objc_msgSendSuper_int (IntPtr super, IntPtr selector, int arg1)
		{
			return LibObjc.objc_msgSendSuper<int> (super, selector, arg1);
		}

		public static int int_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			return LibObjc.objc_msgSend<int> (receiver, selector, arg1);
		}

		public static int int_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			return LibObjc.objc_msgSend<int> (receiver, selector, arg1);
		}

		public static void void_objc_msgSend (IntPtr receiver, IntPtr selector)
		{
			LibObjc.objc_msgSend (receiver, selector);
		}

		public static void void_objc_msgSendSuper (IntPtr super, IntPtr selector)
		{
			LibObjc.objc_msgSendSuper (super, selector);
		}

		public static void void_objc_msgSendSuper_Int64_Int64 (IntPtr super, IntPtr selector, long arg1, long arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void void_objc_msgSendSuper_IntPtr_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr super, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2, arg3, arg4);
		}

		public static void void_objc_msgSendSuper_bool (IntPtr super, IntPtr selector, bool arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void void_objc_msgSendSuper_float (IntPtr super, IntPtr selector, float arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void void_objc_msgSendSuper_int (IntPtr super, IntPtr selector, int arg1)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1);
		}

		public static void void_objc_msgSendSuper_int_Int64 (IntPtr super, IntPtr selector, int arg1, long arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_IntPtr (IntPtr super, IntPtr selector, int arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_IntPtr_int (IntPtr super, IntPtr selector, int arg1, IntPtr arg2, int arg3)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_bool (IntPtr super, IntPtr selector, int arg1, bool arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_bool_IntPtr (IntPtr super, IntPtr selector, int arg1, bool arg2, IntPtr arg3)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_float (IntPtr super, IntPtr selector, int arg1, float arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_int (IntPtr super, IntPtr selector, int arg1, int arg2)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2);
		}

		public static void void_objc_msgSendSuper_int_int_int (IntPtr super, IntPtr selector, int arg1, int arg2, int arg3)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSendSuper_int_int_int_int (IntPtr super, IntPtr selector, int arg1, int arg2, int arg3, int arg4)
		{
			LibObjc.objc_msgSendSuper (super, selector, arg1, arg2, arg3, arg4);
		}

		public static void void_objc_msgSend_Int64_Int64 (IntPtr receiver, IntPtr selector, long arg1, long arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_IntPtr_IntPtr_IntPtr_IntPtr (IntPtr receiver, IntPtr selector, IntPtr arg1, IntPtr arg2, IntPtr arg3, IntPtr arg4)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2, arg3, arg4);
		}

		public static void void_objc_msgSend_IntPtr_bool (IntPtr receiver, IntPtr selector, IntPtr arg1, bool arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_bool (IntPtr receiver, IntPtr selector, bool arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_float (IntPtr receiver, IntPtr selector, float arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int (IntPtr receiver, IntPtr selector, int arg1)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1);
		}

		public static void void_objc_msgSend_int_Int64 (IntPtr receiver, IntPtr selector, int arg1, long arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_IntPtr (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_IntPtr_int (IntPtr receiver, IntPtr selector, int arg1, IntPtr arg2, int arg3)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_bool (IntPtr receiver, IntPtr selector, int arg1, bool arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_bool_IntPtr (IntPtr receiver, IntPtr selector, int arg1, bool arg2, IntPtr arg3)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_float (IntPtr receiver, IntPtr selector, int arg1, float arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2);
		}

		public static void void_objc_msgSend_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2, arg3);
		}

		public static void void_objc_msgSend_int_int_int_int (IntPtr receiver, IntPtr selector, int arg1, int arg2, int arg3, int arg4)
		{
			LibObjc.objc_msgSend (receiver, selector, arg1, arg2, arg3, arg4);
		}
	}
}
