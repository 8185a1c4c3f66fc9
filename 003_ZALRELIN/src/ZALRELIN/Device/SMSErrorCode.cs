namespace ZALRELIN.Device
{
    /// <summary>
    /// Error codes a failed message save reports in SyncCompletedEventArgs.ErrorCode.
    /// </summary>
    public enum SMSErrorCode
    {
        ErrorDeviceFull = 1,
        ErrorMessageNotRead = 2,
        ErrorSyncDisabled = 3,
    }
}
