/*
 * Exception types for device operations, derived from IOException, that keep a numeric error code
 * in HResult and expose it through ErrorCode. The file subclasses read that code as a
 * MobileFileErrorCode and supply default messages and codes for a missing file and a failed file
 * creation.
 */
using System.IO;

namespace ZALRELIN.Device
{
    public class MobileException : IOException
    {
        /// <summary>
        /// The two-argument IOException constructor stores errorCode as HResult, which ErrorCode
        /// returns.
        /// </summary>
        public MobileException(string message, int errorCode)
            : base(message, errorCode)
        { }

        public MobileException(string message)
            : base(message)
        { 
        }

        public int ErrorCode
        {
            get
            {
                return HResult;
            }
        }
    }

    public class MobileIOException : MobileException
    {
        public MobileIOException(string message, int errorCode)
            : base(message, errorCode)
        { }

        public MobileIOException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Hides the base ErrorCode with the same HResult cast to the file error enum; which of the
        /// two a caller gets depends on the static type it uses.
        /// </summary>
        public new MobileFileErrorCode ErrorCode
        {
            get
            {
                return (MobileFileErrorCode)HResult;
            }
        }
    }

    public class MobileFileNotFoundException : MobileIOException
    {
        /// <summary>
        /// Sets HResult after construction rather than through the base constructor; the stored
        /// code is the same.
        /// </summary>
        public MobileFileNotFoundException(string message, int errorCode)
            : base(message)
        {
            HResult = errorCode;
        }

        public MobileFileNotFoundException(string path)
            : this(string.Format("Could not find file '{0}'.", path),
            (int)MobileFileErrorCode.FileNotFound)
        { }

        /// <summary>
        /// Borrows the framework's default FileNotFoundException message.
        /// </summary>
        public MobileFileNotFoundException()
            : base(new FileNotFoundException().Message)
        {
            HResult = (int)MobileFileErrorCode.FileNotFound;
        }
    }

    public class MobileFileCreateException : MobileIOException
    {
        public MobileFileCreateException(string message, int errorCode)
            : base(message)
        {
            HResult = errorCode;
        }

        /// <summary>
        /// Both forms use the file-create code, whatever caused the creation to fail.
        /// </summary>
        public MobileFileCreateException(string path) : this(string.Format("Could not create file '{0}'.", path), (int)(MobileFileErrorCode.FileCreate)) { }
        public MobileFileCreateException() : this("Could not create file", (int)(MobileFileErrorCode.FileCreate)) { }
    }
}
