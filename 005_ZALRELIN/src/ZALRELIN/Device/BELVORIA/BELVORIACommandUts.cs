using System;
using System.ComponentModel.Design;
using ZALRELIN.Device.BELVORIA.COM;


namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// Represents a excetption during any IOS operation.
    /// </summary>
    public class IOSException : Exception
    {
        public IOSException(string exception)
            : base(exception)
        {
        }
    } 

    public delegate void CommadExecuteHandler(object sender, CommadExecuteArgs args); 

    public delegate void VoidReturnHandler();

    /// <summary>
    ///  Reprecents a enumation of Ios device.
    /// </summary>
    public enum Capacitabilities
    {   
        /// <summary> 
        /// SDCard
        /// </summary>
        SDCard = 0x00000001,
        /// <summary>
        /// Memory 
        /// </summary>
        Memory = 0x00000002,
        /// <summary>
        /// Jailbreaked
        /// </summary>        
        Jailbreaked = 0x00000004
    }

    /// <summary>
    /// Represents an exception while creating an IOS interface.
    /// </summary>
    public class CreateIOSInterfaceException : IOSException
    {
        /// <summary>
        /// The message is prefixed so the failing operation can be told apart from other
        /// IOSException messages in logs.
        /// </summary>
        public CreateIOSInterfaceException(string exception) :
            base("CreateIOSInterfaceException interface Operation :" + exception)
        {
        }
    }
   
}

namespace ZALRELIN.Device.BELVORIA.COM
{
    /// <summary>
    /// Represents apple interface exception.
    /// </summary>
    public class AppleInterfaceException : Exception
    {
        public AppleInterfaceException(string message)
            : base(message)
        {
        }
    }
}
