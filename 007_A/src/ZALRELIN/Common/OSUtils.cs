using System;

namespace ZALRELIN.Common
{
	/// <summary>
	/// This part's one check of the platform; the multimedia code keeps COM stream references on
	/// Windows and releases them elsewhere.
	/// </summary>
	internal static class OSUtils
	{
		public static bool IsWindows
		{
			get
			{
				PlatformID platform = Environment.OSVersion.Platform;
				return platform == PlatformID.Win32NT || platform == PlatformID.Win32Windows || platform == PlatformID.Win32S || platform == PlatformID.WinCE;
			}
		}
	}
}
