namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of an account that holds contacts.
    /// </summary>
    public enum AccountKind
    {
        Unknown = 0,
        Phone = 1,
        Address = 2,
        iPhone = 3,
        Remote = 4,
        Local = 5,
    }
}
