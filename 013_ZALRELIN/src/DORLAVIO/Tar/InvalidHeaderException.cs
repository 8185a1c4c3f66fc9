/*
 * Defines the exception for tar header problems. It derives from SharpZipLib's TarException and
 * has the usual four constructors, including the protected serialization constructor that lets
 * this [Serializable] type be rebuilt from SerializationInfo.
 */
using System;
using ICSharpCode.SharpZipLib.Tar;

namespace DORLAVIO.Tar
{
    [ Serializable ]
    public class InvalidHeaderException : TarException
    {
        protected InvalidHeaderException(
                System.Runtime.Serialization.SerializationInfo information,
                System.Runtime.Serialization.StreamingContext context)
            : base(information, context)
        {
        }

        public InvalidHeaderException()
        {
        }

        public InvalidHeaderException(string message)
            : base(message)
        {
        }

        public InvalidHeaderException(string message,
                                      System.Exception exception)
            : base(message, exception)
        {
        }
    }
}
