namespace ZALRELIN.Device
{
    /// <summary>
    /// 指定手机文件操作的错误代码。
    /// </summary>
     public enum MobileFileErrorCode
    {
        /// <summary>
        /// None and UnknownError are distinct, 0 and 1.
        /// </summary>
        None,
        UnknownError = 1, // ERROR_UNKNOWN_ERROR
        NotEnoughSpace = 2, // ERROR_INSUFFICIENT_QUOTA
        FileTooLarge = 3, // ERROR_TOO_BIG
        FileNotFound = 4, // ERROR_NOT_FOUND
        FileCreate = 5, // ERROR_FILE_CREATE_FAILED
        AccessDenied = 6, // ERROR_PERMISSION_DENIED
        TooManyOpenFiles = 7, // ERROR_TOO_MANY_OPENED_FILES
    }
}
