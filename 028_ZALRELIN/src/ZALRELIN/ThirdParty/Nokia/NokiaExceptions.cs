using System;

namespace ZALRELIN.ThirdParty.Nokia
{
    /// <summary>
    /// A call of the phone suite's libraries failed; HResult carries the result code it returned.
    /// </summary>
    class NokiaPCSDKException : Exception
    {
        public NokiaPCSDKException(int errorCode)
            : base(string.Format("0x{0:X8}", errorCode))
        {
            HResult = errorCode;
        }
    }

    /// <summary>
    /// The device to connect to is not among those the device manager lists.
    /// </summary>
    class SymbianConnectDeviceException : Exception
    {
        public SymbianConnectDeviceException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Writing an item to the phone failed.
    /// </summary>
    class SymbianSetInfoToDeviceException : Exception
    {
        public SymbianSetInfoToDeviceException(string message)
            : base(message)
        {
        }
    }
}
