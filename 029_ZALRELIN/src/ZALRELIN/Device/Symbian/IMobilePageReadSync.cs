namespace ZALRELIN.Device
{
    /// <summary>
    /// Content that loads in pages.
    /// </summary>
    internal interface IMobilePageReadSync
    {
    }
}
