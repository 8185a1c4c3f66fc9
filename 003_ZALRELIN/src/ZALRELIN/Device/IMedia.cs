namespace ZALRELIN.Device
{
    public interface IMedia : IFileMedia
    {
        MediaCategoryType Category { get; }
        void RejectChanges();
    }
}
