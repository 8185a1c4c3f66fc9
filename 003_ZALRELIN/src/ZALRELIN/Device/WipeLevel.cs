namespace ZALRELIN.Device
{
    /// <summary>
    /// High is 0 and so is the default level.
    /// </summary>
    public enum WipeLevel
    {
        High,
        Medium,
        Lower,
    }
}
