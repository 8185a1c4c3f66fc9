namespace ZALRELIN.Device
{
    public interface IMediaLibManager
    {
        IMediaCategoryList Categories { get; }
    }
}
