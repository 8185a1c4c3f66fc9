namespace ZALRELIN.Device
{
    /// <summary>
    /// Send state of a text message.
    /// </summary>
    public enum SmsSendState
    {
        None = 0,
        Unsent = 1,
        Sended = 2,
        Failure = 3,
        Received = 4,
        SeccessSend = 5,
        FailedSend = 6,
        Completed = 7,
        WaitToSend = 8,
        Draft = 9,
        Failed = 10,
        Queued = 11,
        Sent = 12,
        SendFailed = 13,
        Submitted = 14,
        Queue = 15,
        Inbox = 16,
        Pending = 17,
        Sending = 18,
        Successfully = 19,
        Success = 20,
        Unknown = 21,
        NotSent = 22,
    }
}
