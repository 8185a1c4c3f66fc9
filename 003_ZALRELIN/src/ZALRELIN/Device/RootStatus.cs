namespace ZALRELIN.Device
{
    using System;

    /// <summary>
    /// 指定root状态。
    /// </summary>
    [Flags]
    public enum RootStatus
    {        
        /// <summary>
        /// 尚未 Root。
        /// </summary>
        NotRoot = 0,

        /// <summary>
        /// root由adb-root触发,并未成功.
        /// </summary>
        AdbRoot = 1,

        /// <summary>
        /// root由Brute触发,并引起开发平台的公用Root.
        /// </summary>
        PublicRoot = 2,

        /// <summary>
        /// root由Brute触发,并引起开发平台的厂商特定Root.
        /// </summary>
        PrivateRoot = 4
    }

    /// <summary>
    /// Numerically the same as RootStatus, but without [Flags]; used to choose the kind of root.
    /// </summary>
    public enum RootStatusFlags
    { 
        kNotRoot=0,
        kIsAdbRoot=1,
        kIsPublicRoot=2,
        kIsPrivateRoot=4
    }
}
