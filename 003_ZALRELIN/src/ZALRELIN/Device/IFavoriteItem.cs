namespace ZALRELIN.Device
{
    public interface IFavoriteItem
    {
        object FolderId { get; }
        object MediaId { get; }
        object Id { get; }
    }
}
