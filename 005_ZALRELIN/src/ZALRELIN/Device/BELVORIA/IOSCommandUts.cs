using System;
using System.ComponentModel.Design;
using System.Reflection;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.BELVORIA
{
    /// <summary>
    /// Represents the wipe type
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public enum WipeType
    {
        /// <summary>
        /// The numeric values are part of the public contract, so they must not be renumbered.
        /// </summary>
        WipeAll = 0,
        WipeSome = 1
    }

    /// <summary>
    ///  Represents the capacitability App running type.
    /// </summary>
    public enum AppUser
    {
        User = 0,
        System
    }
    /// <summary>
    /// IOS Protocol operation timeout exception.
    /// </summary>
    public class IOSOperationException : Exception
    {
        /// <summary>
        /// Message takes the form "Interface:&lt;type&gt;Operation:&lt;name&gt; Exception"; type
        /// must not be null.
        /// </summary>
        public IOSOperationException(Type type, string operation)
            : base("Interface:" + type.ToString() + "Operation:" + operation + " Exception")
        {
        }
    }

    /// <summary>
    ///  Defines a command that can be executed.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }

    /// <summary>
    ///  Define a interface need to handle as async task.
    /// </summary>
    internal interface ICmdAsyncTask : IAsyncTask, ICommand, IProgress
    {
        event EventHandler Complete;

        event EventHandler Executed;

        event EventHandler Executing;
    }

    /// <summary>
    ///  Defined a interface need to progresser.
    /// </summary>
    internal interface ITaskProgresser
    {
        void OnProgress(int percent);

        int ProgressPercentage { get; }
    }
}
