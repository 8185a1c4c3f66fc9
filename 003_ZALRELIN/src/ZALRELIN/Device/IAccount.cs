namespace ZALRELIN.Device
{
    /// <summary>
    /// An item that belongs to an account of the device.
    /// </summary>
    public interface IAccount
    {
        string AccountName { get; set; }

        string AccountType { get; set; }
    }
}
