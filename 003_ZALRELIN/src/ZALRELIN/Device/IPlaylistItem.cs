namespace ZALRELIN.Device
{
    public interface IPlaylistItem : IObjectIdKeyDataItem
    {
        object MediaId { get; }
    }
}
