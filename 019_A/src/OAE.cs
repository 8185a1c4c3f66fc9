/*
 * IUnknown-based interface with UAE out values; AB is PreserveSig with a void return, so failure
 * HRESULTs raise no exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace A {
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("59970AF4-CD0D-44d9-AB24-52295630E582")]
	public interface OAE {
		void I(int count, out UAE item, out int fetched);

		void Z(int count);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void AB();

		UAE BB();

		int CB();
	}
}
