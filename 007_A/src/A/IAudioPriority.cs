/*
 * COM interface pairing an int setter that throws on failure with a PreserveSig getter.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("742F6246-6D45-4d96-9032-463749B59F67")]
	public interface IAudioPriority
	{
		void SetPriority(int value);
		
		[PreserveSig]
		int GetPriority();
	}
}
