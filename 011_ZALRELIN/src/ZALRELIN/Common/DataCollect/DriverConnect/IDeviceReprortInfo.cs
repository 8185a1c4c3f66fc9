/*
 * Declares the read-only connection statistics a device reports (serial, total and session connect
 * counts, last connect duration, failure count, platform string) and a numbered code naming the
 * connection stage that failed.
 */
using System;
using ZALRELIN.Device;


namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    [System.Reflection.Obfuscation]
    public interface IDeviceReprortInfo
    {
        string PSN { get; }
        int TotalConnectCount { get; }
        int SessionConnectCount { get; }
        TimeSpan LastConnectDuration { get; }

        int TryFailCount { get; }
        string DeviceOSPlatform{get;}
    }

    #region  Enums

    /// <summary>
    /// Each member has an explicit integer, 0 for None, running from driver preparation through
    /// download and ADB steps to daemon install and response.
    /// </summary>
    [System.Reflection.Obfuscation]
    public enum StageCode
    {
        None = 0,
        Driver_Not_Ready = 1,
        Driver_Uncompress_Fail = 2,
        Driver_Install_Fail = 3,
        Driver_Node_Disabled = 4,
        Driver_Install_UnPlug = 5,
        Download_Driver_Fail = 6,
        Download_Delete_Fail = 7,
        ADB_Interface_Not_Found = 8,
        Device_Not_Author = 9,
        Daemon_Install_Fail = 10,
        Daemon_Not_Respond = 11,
    }

    #endregion
}
