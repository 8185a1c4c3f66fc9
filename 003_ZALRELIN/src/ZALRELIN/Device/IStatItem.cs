namespace ZALRELIN.Device
{
    public interface IStatItem
    {
        int Count { get; }
        bool IsDirtied { get; set; }
    }
}
