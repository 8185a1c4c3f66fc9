namespace ZALRELIN.Device
{
    public interface IMediaLibManager
    {
    }
}
