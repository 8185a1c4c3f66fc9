namespace ZALRELIN.Device
{
    public interface ISmsManager : IMobileClearAll
    {
        SmsCapacitabilities Capacitabilities { get; }
        ISmsThreadList Threads { get; }
        ISmsItemList AllSms { get; }
        int SMSCount { get; }
    }
}
