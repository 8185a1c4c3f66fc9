namespace ZALRELIN.Device
{
    /// <summary>
    /// Music, video or a recording. Its Id is the object one of IObjectIdKeyDataItem: the
    /// devices keep ids of their own types.
    /// </summary>
    public interface IPlayableMedia : IMedia, IObjectIdKeyDataItem
    {
        double Duration { get; }
        string Artist { get; }
        string Album { get; }
        string Genre { get; }
        int Year { get; }
    }
}
