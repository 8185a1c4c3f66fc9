/*
 * Three states, 0 to 2, returned by IRootManager.GetPublicRootStatus.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 指定public root状态
    /// </summary>
    public enum PublicRootStatus
    {
        kPublicRootedWithAllowed =0,
        kPublicRootedWithDenied,
        kNotPublicRooted,
    }
}
