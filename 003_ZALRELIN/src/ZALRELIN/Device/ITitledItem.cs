namespace ZALRELIN.Device
{
    public interface ITitledItem
    {
        string Title { get; }
    }
}
