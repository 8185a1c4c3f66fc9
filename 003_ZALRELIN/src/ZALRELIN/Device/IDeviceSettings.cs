namespace ZALRELIN.Device
{
    public interface IDeviceSettings
    {
    }
}
