/*
 * Binds two native, argument-less functions from checkuplib.dylib, which macOS's loader finds
 * beside the executable through the @executable_path prefix.
 */
using System.Runtime.InteropServices;

namespace MobileTrans
{
	public static class CheckUp
	{
		[DllImport("@executable_path/checkuplib.dylib", CallingConvention=CallingConvention.Cdecl)]
		public static extern void runCrashReporter();

		[DllImport("@executable_path/checkuplib.dylib", CallingConvention=CallingConvention.Cdecl)]
		public static extern void stopCrashReporter();
	}	
}
