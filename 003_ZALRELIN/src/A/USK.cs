namespace A
{
    /// <summary>
    /// The work of an ITK task (the obfuscated form of ZALRELIN.Device.AsyncTaskWorkCallback).
    /// </summary>
    public delegate bool USK(ITK sender, object userState);
}
