namespace ZALRELIN.Device
{
    public interface IPlaylistItem
    {
        object MediaId { get; }
        int Id { get; }
    }
}
