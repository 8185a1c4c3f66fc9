namespace ZALRELIN.Device
{
    /// <summary>
    /// Shutdown is 0 and so is the default kind.
    /// </summary>
    public enum DeviceShutdownKind
    {
        Shutdown,
        Reboot,
        // Members only other versions' files name.
        EnterRecovery = 2,
        
    }   
}
