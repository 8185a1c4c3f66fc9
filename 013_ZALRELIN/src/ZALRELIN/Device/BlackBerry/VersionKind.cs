namespace ZALRELIN.Device.BlackBerry
{
    /// <summary>
    /// The layout of a BlackBerry 10 backup, told by the OS version in its manifest: the databases
    /// moved between 10.2.0, 10.2.1, 10.3.0 and 10.3.1. Invalid marks a reader not yet given one.
    /// </summary>
    public enum VersionKind
    {
        Invalid,
        V10_2_0,
        V10_2_1,
        V10_3_0,
        V10_3_1
    }
}
