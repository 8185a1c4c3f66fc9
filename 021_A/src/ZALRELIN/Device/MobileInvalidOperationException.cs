namespace ZALRELIN.Device
{
    /// <summary>
    /// A device error: the operation is not possible in the device's present state or mode.
    /// </summary>
    public class MobileInvalidOperationException : MobileException
    {
        public MobileInvalidOperationException(string message, int errorCode)
            : base(message, errorCode)
        { }
    }
}
