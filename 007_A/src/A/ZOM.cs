/*
 * Declares a value type whose field order, one-byte packing and fixed array lengths set the exact
 * byte layout it has when marshaled to native memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Timers;
using Utility;
namespace A {
	/// <summary>
	/// Pack=1 leaves no padding; resizing or reordering any field shifts every later offset.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1, CharSet=CharSet.Unicode)]
	public struct ZOM {
		/// <summary>
		/// Marshaled inline as exactly 260 ints, 1040 bytes; the managed array must be allocated
		/// with at least 260 elements first.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] I;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] Z;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] AB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] BB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] CB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] DB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] EB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] FB;
		public CPM fp;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] GB;
		public int fq;
		public int fr;
		/// <summary>
		/// Each of these four holds 2600 ints, 10400 bytes inline.
		/// </summary>
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2600)]
		public int[] HB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2600)]
		public int[] IB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2600)]
		public int[] JB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=2600)]
		public int[] KB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=260)]
		public int[] LB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=500)]
		public int[] MB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=500)]
		public int[] NB;
		[MarshalAs(UnmanagedType.ByValArray, SizeConst=500)]
		public int[] OB;
		public IntPtr fs;
		public DPM ft;
		public EPM fu;
		public IntPtr fv;
		public IntPtr fw;
		public IntPtr fx;
		/// <summary>
		/// Marshaled as an unmanaged function pointer, so the delegate must stay referenced while
		/// native code may call it.
		/// </summary>
		[MarshalAs(UnmanagedType.FunctionPtr)]
		public FPM fy;
	}
}
