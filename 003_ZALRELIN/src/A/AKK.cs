namespace A
{
    public enum AKK
    {
        SUCCESS = 1,
        Succeeded = 2,
        Successful = 3,
        FI = 4,
        Completed = 5,
        Success = 6,
        MediaUpload = 7,
        UserAbort = 8,
        Timeout = 9,
        Finished = 10,
        failure = 11,
    }
}
