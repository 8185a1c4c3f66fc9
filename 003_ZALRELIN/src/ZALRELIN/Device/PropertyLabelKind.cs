namespace ZALRELIN.Device
{
    /// <summary>
    /// Whether a property label is built in or made by the user.
    /// </summary>
    [System.Flags]
    public enum PropertyLabelKind
    {
        None = 0,
        Any = 1,
        System = 2,
        User = 4,
        Custom = 8,
    }
}
