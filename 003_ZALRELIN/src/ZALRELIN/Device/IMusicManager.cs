namespace ZALRELIN.Device
{
    public interface IMusicManager : IMobileListSync, IMobileClearAll, IMediaCapacitability
    {
        IAudioList Musics { get; }
        IPlaylists Playlists { get; }
    }
}
