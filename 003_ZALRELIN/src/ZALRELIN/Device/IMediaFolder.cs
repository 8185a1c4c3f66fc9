namespace ZALRELIN.Device
{
    public interface IMediaFolder
    {
        string LocalPath { get; }
        string Path { get; }
    }
}
