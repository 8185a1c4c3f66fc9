namespace ZALRELIN.Device
{
    public interface IFavoriteFolder
    {
        object DefaultFolderId { get; }
        IFavoriteItems Items { get; }
        object CoverMediaId { get; set; }
        int Id { get; }
        FavoriteSubClass SubClass { get; }
        string Title { get; }
    }
}
