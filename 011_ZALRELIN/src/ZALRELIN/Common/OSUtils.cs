using System;
using System.IO;

namespace ZALRELIN.Common
{
    /// <summary>The word size of the system: 16-bit, 32-bit or 64-bit x86.</summary>
    public enum OSBits
    {
        _86,
        _86_32,
        _86_64,
        X16 = _86,
        X86 = _86_32,
        X64 = _86_64,
    }

    /// <summary>The system the program runs on, by name.</summary>
    public enum OSVersion
    {
        Unknown,
        WindowsXP,
        WindowsVista,
        Windows7,
        Windows8,
        Windows81,
        Windows10,
        MacOSX,
        Linux,
    }

    /// <summary>
    /// What the program needs to know of the system it runs on: which system and version, and
    /// its word size.
    /// </summary>
    public static class OSUtils
    {
        public static bool IsWindows
        {
            get
            {
                PlatformID platform = Environment.OSVersion.Platform;
                return platform == PlatformID.Win32NT || platform == PlatformID.Win32Windows || platform == PlatformID.Win32S || platform == PlatformID.WinCE;
            }
        }

        /// <summary>Mono reports a Mac as Unix; the Mac is told by its system version file.</summary>
        public static bool IsMacOSX
        {
            get
            {
                return Environment.OSVersion.Platform == PlatformID.MacOSX
                    || (Environment.OSVersion.Platform == PlatformID.Unix && File.Exists("/System/Library/CoreServices/SystemVersion.plist"));
            }
        }

        /// <summary>Mac OS X 10.7 or later, whose kernel is Darwin 11 or later.</summary>
        public static bool IsLionOrUp
        {
            get { return IsMacOSX && Environment.OSVersion.Version.Major >= 11; }
        }

        public static bool IsWindowsXPOrUp
        {
            get { return IsWindows && Environment.OSVersion.Version >= new Version(5, 1); }
        }

        public static bool IsVistaOrUp
        {
            get { return IsWindows && Environment.OSVersion.Version.Major >= 6; }
        }

        public static OSBits OSBits
        {
            get { return Environment.Is64BitOperatingSystem ? OSBits._86_64 : OSBits._86_32; }
        }

        public static OSVersion OSVersion
        {
            get
            {
                if (IsMacOSX)
                    return OSVersion.MacOSX;
                if (!IsWindows)
                    return Environment.OSVersion.Platform == PlatformID.Unix ? OSVersion.Linux : OSVersion.Unknown;
                Version v = Environment.OSVersion.Version;
                if (v.Major >= 10)
                    return OSVersion.Windows10;
                if (v.Major == 6)
                    return v.Minor >= 3 ? OSVersion.Windows81 : v.Minor == 2 ? OSVersion.Windows8 : v.Minor == 1 ? OSVersion.Windows7 : OSVersion.WindowsVista;
                return v >= new Version(5, 1) ? OSVersion.WindowsXP : OSVersion.Unknown;
            }
        }

        /// <summary>
        /// The system as the cloud driver service knows it: the Windows version times 100 plus
        /// the word size (Windows 7 64-bit is 364); -1 off Windows, where there are no drivers to
        /// share.
        /// </summary>
        public static int GetCloudDriverOSInfo()
        {
            if (!IsWindows || OSVersion == OSVersion.Unknown)
                return -1;
            return (int)OSVersion * 100 + (OSBits == OSBits._86_64 ? 64 : 32);
        }
    }
}
