namespace ZALRELIN.Device.Interop
{
    /// <summary>
    /// A USB device opened through its user-client interface; Close releases it.
    /// </summary>
    public interface IUSBIOInterface
    {
        bool Open();

        void Close();
    }
}
