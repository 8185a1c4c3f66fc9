namespace ZALRELIN.Device
{
    /// <summary>
    /// Kind of a text message.
    /// </summary>
    public enum SmsType
    {
        Unknown = 0,
        NormalSms = 1,
        SMS = 2,
        Inbox = 3,
        Sms = 4,
        Mms = 5,
        MMS = 6,
        // Part 029's names for the two kinds it reads (a text pass and a multimedia pass).
        Phone = Sms,
        Sim = Mms,
        Text = 9,
        iMessage = 10,
        Data = 11,
        Mixed = 12,
        All = 13,
    }
}
