namespace ZALRELIN.Device
{
    public interface IMediaFolder
    {
        string Path { get; }
    }
}
