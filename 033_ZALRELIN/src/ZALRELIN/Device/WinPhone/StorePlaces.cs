namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// Where the phone keeps the messages it reports.
    /// </summary>
    internal enum StorePlaces
    {
        Main,
    }
}
