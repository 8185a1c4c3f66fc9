using System;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// Represents an exception raised when a required interface is null.
    /// </summary>
    public class IOSNullObjecException : Exception
    {
        /// <summary>
        /// Thrown when a required interface reference is null.
        /// </summary>
        public IOSNullObjecException()
            : base("Interface Must not be Null")
        {
        }
    } 
}
