using System;

namespace A {
	internal sealed class WCE {
		/// <summary>
		/// Unsafe cast of the pointer; the caller must keep the memory alive and pinned.
		/// </summary>
		internal unsafe static void* I(IntPtr pointer) {
			return (void*)pointer;
		}
	}
}
