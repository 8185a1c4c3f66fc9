/*
 * Declares result codes, sync kinds and sync direction, plus the internal progress contract that
 * async command tasks implement. Success is 0 and every failure code is negative, so a check for
 * result < 0 detects any error.
 */
using System;
namespace ZALRELIN.Device.BELVORIA
{
    public enum MobileSyncError
    {
        SUCCESS = 0,

        INVALID_ARG = -1,

        PLIST_ERROR = -2,

        MUX_ERROR = -3,

        BAD_VERSION = -4,

        SYNC_REFUSED = -5,

        CANCELLED = -6,

        WRONG_DIRECTION = -7,

        NOT_READY = -8
    }
    
    /// <summary>
    /// Represents  the syny type.
    /// </summary>
    public enum SyncType
    {
        Fast = 0,
        Slow = 1,
        Reset = 2
    }    
    /// <summary>
    /// Represents a synchronize direction.
    /// </summary>
    public enum MobileSyncDirection : int
    {
        DeviceToComputer,
        ComputerToDevice
    }

    #region Command Define

    /// <summary>
    /// Extends task progress with a completion signal, a user-abort flag, a lock object, and error
    /// and sync-result reporting.
    /// </summary>
    internal interface IProgress : ITaskProgresser
    {
        void FireComplete(); 
        bool UserAbort { get; }
        object SyncRoot { get; }

        string ErrorText { get; set; }

        int ErrorCode { get; set; }

        SyncResult SyncResult { get; set; }
    }

    #endregion
}
