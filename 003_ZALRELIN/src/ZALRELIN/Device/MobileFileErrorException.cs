/*
 * Exceptions for phone file failures, each derived from MobileIOException; their parameterless
 * constructors supply a fixed message and, for most of them, a MobileFileErrorCode number.
 */
namespace ZALRELIN.Device
{
    /// <summary>
    /// 当文件过大时引发的异常。
    /// </summary>
    public class MobileFileTooLargeException : MobileIOException
    {
        /// <summary>
        /// Passes the code on to the base constructor; the parameterless constructor routes here
        /// with code 3 (FileTooLarge).
        /// </summary>
        public MobileFileTooLargeException(string message, int errorCode)
            : base(message, errorCode)
        { 

        }

        public MobileFileTooLargeException(string message)
            : base(message)
        { 

        }

        /// <summary>
        /// 构造一个新的实例。
        /// </summary>
        public MobileFileTooLargeException()
            : this("File too large.", (int)MobileFileErrorCode.FileTooLarge) 
        {
        }
    }

    /// <summary>
    /// 当存储空间不足时引发的异常。
    /// </summary>
    public class MobileNotEnoughSpaceException : MobileIOException
    {
        /// <summary>
        /// 构造一个新的实例
        /// </summary>
        public MobileNotEnoughSpaceException(string message, int errorCode) : base(message, errorCode) { }

        public MobileNotEnoughSpaceException(string message) : base(message) { }
        
        /// <summary>
        /// Chains to the two-argument constructor with code 2 (NotEnoughSpace).
        /// </summary>
        public MobileNotEnoughSpaceException()
            : this("Not EnoughSpace", (int)MobileFileErrorCode.NotEnoughSpace) { }
    }

    /// <summary>
    /// 当目录不存在时引发的异常。
    /// </summary>
    public class MobileDirectoryNotFoundException : MobileIOException
    {
        /// <summary>
        /// Unlike its siblings, this overload gives the base only the message and writes errorCode
        /// into Exception.HResult.
        /// </summary>
        public MobileDirectoryNotFoundException(string message, int errorCode)
            : base(message)
        {
            HResult = errorCode;
        }

        /// <summary>
        /// 构造一个新的实例
        /// </summary>
        public MobileDirectoryNotFoundException(string message)
            : base(message) { }
        
        /// <summary>
        /// Reuses the framework's default DirectoryNotFoundException message and sets no error
        /// code.
        /// </summary>
        public MobileDirectoryNotFoundException() 
            : base(new System.IO.DirectoryNotFoundException().Message){ }
    }

    /// <summary>
    /// 当打开的文件过多时引发的异常。
    /// </summary>
    public class MobileTooManyOpenFilesException : MobileIOException
    {
        /// <summary>
        /// The explicit code goes to HResult, while the parameterless constructor below sends code
        /// 7 to the base constructor instead.
        /// </summary>
        public MobileTooManyOpenFilesException(string message, int errorCode) 
            : base(message)
        {
            HResult = errorCode;
        }

        /// <summary>
        /// 构造一个新的实例
        /// </summary>
        public MobileTooManyOpenFilesException() 
            : base("Too many open files", (int)MobileFileErrorCode.TooManyOpenFiles) { }
    }
}
