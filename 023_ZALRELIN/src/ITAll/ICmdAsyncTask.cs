using System;
using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;

namespace ITAll
{
    /// <summary>
    /// A command that can be executed.
    /// </summary>
    public interface ICommand
    {
        void Execute();
    }

    /// <summary>
    /// An async task that runs as a command and reports progress and completion.
    /// </summary>
    public interface ICmdAsyncTask : IAsyncTask, ICommand, IProgress
    {
        event EventHandler Complete;

        event EventHandler Executed;

        event EventHandler Executing;
    }
}
