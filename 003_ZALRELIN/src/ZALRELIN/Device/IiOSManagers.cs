/*
 * Gives access to the iTunes-style backup manager for iOS devices.
 */
namespace ZALRELIN.Device
{
    
    public interface IiOSManagers
    {
        IiTunes ITunesManager { get; }


    }
}
