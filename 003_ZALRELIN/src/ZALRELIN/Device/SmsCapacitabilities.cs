namespace ZALRELIN.Device
{
    /// <summary>
    /// What a device supports for text messages.
    /// </summary>
    [System.Flags]
    public enum SmsCapacitabilities
    {
        Receiving = 1,
        Querying = 2,
        Sending = 4,
        ReadSms = 8,
        SaveSms = 16,
        Threads = 32,
        CanCreateNewThread = 64,
        ExistedThread = 128,
        AllSmsThreadCanRead = 256,
        AsSender = 512,
        AsReceiver = 1024,
        SendWithPhoneNumbers = 2048,
        SupportCreateAttachment = 4096,
        SupportGetAttachment = 8192,
        All = 16384,
        ReceiveSms = 32768,
        Attachment = 65536,
        // Name other versions' files give the member above.
        ReadSMS = ReadSms,
    }
}
