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
        // Names other versions' files give the members above.
        Low = Lower,
        Normal = Medium, Standard = Medium,
    }
}
