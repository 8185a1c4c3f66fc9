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
        /// All is 0x3F, the first six platforms (1+2+4+8+16+32); Backup (64) is outside it.
        /// </summary>
        All = 0x3F,
        Unknown = 0,
        Android = 1,
        iOS = 2,
        Symbian = 4,
        Windows = 8,
        BlackBerry = 16,
        MTK = 32,
        Backup = 64
    }
}
