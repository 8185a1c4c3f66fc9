/*
 * Reinterprets an IntPtr as void* unchecked; callers need an unsafe context.
 */
using System;

namespace A {
	internal sealed class PointerFromIntPtr {
		internal unsafe static void* From(IntPtr pointer) {
			return (void*)pointer;
		}
	}
}
