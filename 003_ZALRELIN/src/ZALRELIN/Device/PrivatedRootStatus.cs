namespace ZALRELIN.Device
{
    /// <summary>
    /// kPrivatedRooted is 0, so it is also the default value.
    /// </summary>
    public enum PrivatedRootStatus
    {

        /// <summary>
        /// 既是专有root，又是public root
        /// </summary>
        kPrivatedRooted = 0,

        /// <summary>
        /// 仅是public root
        /// </summary>
        kNotPrivatedRooted,
    }
}
