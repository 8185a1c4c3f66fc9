/*
 * IUnknown-based interface with TAE out values; AB is PreserveSig with a void return, so failure
 * HRESULTs raise no exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using A;

namespace A {
	[Guid("5e8383fc-3391-11d2-9a33-00c04fa36145")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface NAE {
		void I(int count, out TAE item, out int fetched);

		void Z(int count);

		[MethodImpl(MethodImplOptions.PreserveSig)]
		void AB();

		TAE BB();

		int CB();
	}
}
