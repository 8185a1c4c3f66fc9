namespace A
{
    public enum KEI
    {
        IB = 1,
        Received = 2,
        Failed = 3,
        Sent = 4,
        Successed = 5,
        Draft = 6,
        Sending = 7,
        UnRead = 8,
        Synched = 9,
        Synching = 10,
    }
}
