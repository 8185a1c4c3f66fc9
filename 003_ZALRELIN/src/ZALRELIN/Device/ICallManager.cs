namespace ZALRELIN.Device
{
    public interface ICallManager : IMobileClearAll
    {
        ICallItemList CallLog { get; }
    }
}
