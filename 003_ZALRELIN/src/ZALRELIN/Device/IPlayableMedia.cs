namespace ZALRELIN.Device
{
    public interface IPlayableMedia
    {
        object Id { get; }
        double Duration { get; }
        string Artist { get; }
        string Album { get; }
        string Genre { get; }
        int Year { get; }
        string Path { get; }
        string FileName { get; }
        long Size { get; }
        string Title { get; }
        MediaCategoryType Category { get; }
    }
}
