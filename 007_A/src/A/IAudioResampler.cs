/*
 * COM interface for sample rate and channel count; the setters throw on failure, while the getters
 * return their values directly.
 */
namespace A
{
	using System;
	using System.Runtime.InteropServices;
	
	[ComImport, Guid("CDC6C251-70B0-42d0-B800-978AC93428A7"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface IAudioResampler
	{
		void SetSampleRate(int value);
		
		[PreserveSig]
		int GetSampleRate();
		
		void SetChannels(int value);
		
		[PreserveSig]
		int GetChannels();
	}
}
