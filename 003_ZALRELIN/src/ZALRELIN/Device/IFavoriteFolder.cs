namespace ZALRELIN.Device
{
    public interface IFavoriteFolder : IObjectIdKeyDataItem
    {
        object DefaultFolderId { get; }
        IFavoriteItems Items { get; }
        object CoverMediaId { get; set; }
        FavoriteSubClass SubClass { get; }
        string Title { get; }
    }
}
