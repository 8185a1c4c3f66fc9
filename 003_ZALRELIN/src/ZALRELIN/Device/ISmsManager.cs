namespace ZALRELIN.Device
{
    public interface ISmsManager
    {
        ISmsThreadList Threads { get; }
        ISmsItemList AllSms { get; }
        int SMSCount { get; }
    }
}
