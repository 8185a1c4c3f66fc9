/*
 * Flags for device platforms, with many alias names sharing each bit.
 */
namespace ZALRELIN.Device
{
    using System;

    /// <summary>
    /// 指定连接到手机支持的应用程序平台。
    /// </summary>
    [Flags]
    public enum MobilePlatformID
    {
        /// <summary>
        /// All is 0x3F = 1|2|4|8|16|32, Android through MTK; Backup (64) and every bit from iPod
        /// (0x80) up fall outside it.
        /// </summary>
        All = 0x3F,
        Unknown = 0,
        Android = 1,
        iOS = 2,
        Symbian = 4,
        Windows = 8,
        BlackBerry = 16,
        MTK = 32,
        Backup = 64,
        // Names other versions' files give the members above.
        iPhone = iOS, Apple = iOS, IOS = iOS, iPhoneOS = iOS, iOS_RW = iOS, iTunes = iOS,
        /// <summary>
        /// These alias spellings of Unknown all equal 0.
        /// </summary>
        None = Unknown, UNKNOWN = Unknown, Unkown = Unknown, Undefined = Unknown, Unspecified = Unknown,
        WinPhone = Windows, WindowsPhone = Windows, WP = Windows, WinPhone8 = Windows, MP_Windows = Windows,
        Win32 = Windows,
        MP_ANDROID = Android, Phone = Android,
        Blackberry = BlackBerry,
        PublicAll = All,
        MediaDevice = Backup,
        /// <summary>
        /// IPod aliases iPod, declared below as 0x80.
        /// </summary>
        IPod = iPod,
        // Members only other versions' files name.
        iPod = 0x80, iPhoneDFU = 0x100, PTPCamera = 0x200, WindowsCdrom = 0x400, Virtual = 0x800,
        Linux = 0x1000, AirCard = 0x2000, Portable = 0x4000,
    }
}
