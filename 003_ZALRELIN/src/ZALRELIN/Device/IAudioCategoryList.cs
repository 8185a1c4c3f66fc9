namespace ZALRELIN.Device
{
    public interface IAudioCategoryList
    {

    }
}
