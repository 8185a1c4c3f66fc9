using System;

namespace A
{
	/// <summary>
	/// The platform the program runs on: Z is true on Windows Vista and later, where starting the
	/// driver and service helper needs elevation.
	/// </summary>
	internal static class SOK
	{
		internal static bool Z
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6; }
		}
	}
}
