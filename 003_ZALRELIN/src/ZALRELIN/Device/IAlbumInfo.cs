namespace ZALRELIN.Device
{
    public interface IAlbumInfo
    {
        int Id { get; }
        string Title { get; }
    }
}
