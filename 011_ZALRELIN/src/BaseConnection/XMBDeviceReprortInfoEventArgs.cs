/*
 * Carries a connection outcome and the device's counters to LocalConnectEvent handlers, and
 * ToString formats them as a one-line summary.
 */
using System;
using System.Diagnostics;
using ZALRELIN.Common.DataCollect.DriverConnect;

namespace BaseConnection
{
    // 自定义传递事件, 连接成功或失败事件
    public class XMBDeviceReprortInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction, because the setters are private.
        /// </summary>
        public XMBDeviceReprortInfoEventArgs(bool success, IDeviceReprortInfo info)
        {
            Info = info;
            Success = success;
        }
        public override string ToString()
        {
            string formatString = "Report {0} Connect {1}, LastDuration {2}, Total Connect {3}, Session Connect {4}, Try Fail Count {5}";
            // Example output: 'Report X1 Connect True, LastDuration 00:00:05, Total Connect 4,
            // Session Connect 2, Try Fail Count 3'. Every value after Success is read through
            // Info, so Info must be non-null.
            return string.Format(formatString, Info.PSN, Success, Info.LastConnectDuration, Info.TotalConnectCount, Info.SessionConnectCount, Info.TryFailCount);
        }

        // Members
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private IDeviceReprortInfo mInfo;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool mSuccess;

        // Properties
        public IDeviceReprortInfo Info
        {
            get { return mInfo; }
            private set { mInfo = value; }
        }
        public bool Success
        {
            get { return mSuccess; }
            private set { mSuccess = value; }
        }
    }
}
