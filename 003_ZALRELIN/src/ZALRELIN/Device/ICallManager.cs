namespace ZALRELIN.Device
{
    public interface ICallManager
    {
        ICallItemList CallLog { get; }
    }
}
