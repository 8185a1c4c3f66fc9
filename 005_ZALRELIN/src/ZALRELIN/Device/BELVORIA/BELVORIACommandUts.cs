using System;
using System.ComponentModel.Design;
using ZALRELIN.Device.BELVORIA.COM;


namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// Event data for a command completion; Result carries the command's integer outcome and stays
    /// 0 when the parameterless constructor is used.
    /// </summary>
    public class CommadExecuteArgs : EventArgs
    {
        public int Result = 0;
        public CommadExecuteArgs(int Args)
        {
            Result = Args; 
        }
        public CommadExecuteArgs()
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
