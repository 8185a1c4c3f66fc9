/*
 * Starts an FTP service on given command and data ports and stops it, both as tasks.
 */
namespace ZALRELIN.Device
{
    public interface IFtpManager
    {
        bool IsStarted { get; }
        
        IAsyncTask Start(int cmdPort, int dataPort, SyncCompletedHandler completed);

        IAsyncTask Stop(SyncCompletedHandler completed);

    }
}
