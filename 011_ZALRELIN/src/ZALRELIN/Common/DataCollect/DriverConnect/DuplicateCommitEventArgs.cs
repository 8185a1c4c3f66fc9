/*
 * Carries whether a connect succeeded and the device record to DuplicateCommitHandler subscribers,
 * and formats both as one log line.
 */
using System;

namespace ZALRELIN.Common.DataCollect.DriverConnect
{
    public class DuplicateCommitEventArgs : EventArgs
    {
        public IDeviceReprortInfo Info { get; private set; }

        public bool Success { get; private set; }

        public DuplicateCommitEventArgs(bool success, IDeviceReprortInfo info)
        {
            Info = info;
            Success = success;
        }

        /// <summary>
        /// LastConnectDuration is computed when this method is called, not when the event is
        /// raised.
        /// </summary>
        public override string ToString()
        {
            return string.Format("PSN: {0} ConnectSuccess: {1} ConnectDuration: {2} TotalCount: {3} SessionCount: {4} TryFailCount: {5}"
                , Info.PSN, Success, Info.LastConnectDuration, Info.TotalConnectCount, Info.SessionConnectCount, Info.TryFailCount);
        }
    }
}
