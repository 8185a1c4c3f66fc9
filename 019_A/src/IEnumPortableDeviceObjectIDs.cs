/*
 * COM enumerator over object IDs; Next writes into the unmanaged buffer at items, which the caller
 * must size for count entries.
 */
using System;
using System.Runtime.InteropServices;

namespace A {
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("10ECE955-CF41-4728-BFA0-41EEDF1BBF19")]
	public interface IEnumPortableDeviceObjectIDs {
		UInt32 Next([In] Int32 count, IntPtr items);

		void Skip([In] Int32 count);

		void Reset();

		[return: MarshalAs(UnmanagedType.Interface)]
		IEnumPortableDeviceObjectIDs Clone();

		void Cancel();
	}
}
