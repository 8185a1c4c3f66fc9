using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;

namespace ITAll
{
    /// <summary>
    /// A command.
    /// </summary>
    public interface ICommand
    {
    }

    /// <summary>
    /// An async task that runs as a command and reports progress and completion.
    /// </summary>
    public interface ICmdAsyncTask : IAsyncTask, ICommand, IProgress
    {
    }
}
