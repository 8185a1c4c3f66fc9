namespace ZALRELIN.Device
{
    public interface IDevicePath
    {
    }
}
