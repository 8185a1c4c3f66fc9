namespace ZALRELIN.Device
{
    public interface IAudio : IPlayableMedia
    {
        void AcceptChanges();
    }
}
