namespace ZALRELIN.Device
{
    public interface IStorageSpaceInfo
    {
        long Available { get; }
        string RootPath { get; }
        StoreMedium StoreMedium { get; }
        long Total { get; }
    }
}
