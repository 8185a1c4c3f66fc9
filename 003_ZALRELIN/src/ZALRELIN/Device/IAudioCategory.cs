namespace ZALRELIN.Device
{
    public interface IAudioCategory
    {

    }
}
