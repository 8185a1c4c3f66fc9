/*
 * Writes diagnostics to System.Diagnostics.Trace, filtered by a level fixed at Error.
 */
using System;
using System.Diagnostics;

namespace ZALRELIN.Device.iTunesBackupDevice.Utility
{
    public static class Loger
    {
        public static LogerLevel LogerLevel
        {
            get
            {
                return LogerLevel.Error;
            }
        }

        /// <summary>
        /// Traces only when every bit of level is also set in LogerLevel.
        /// </summary>
        public static void WriteLine(string message, LogerLevel level)
        {
            if ((LogerLevel & level) == level)
            {
                Trace.WriteLine(message);
            }
        }

        public static void Write(string message, Exception ex)
        {
            if ((LogerLevel & LogerLevel.Error) == LogerLevel.Error)
            {
                Trace.Write(string.Format("{0} : {1}", message, ex.ToString()));
            }
        }

        /// <summary>
        /// The level is not checked here, so the message is always traced.
        /// </summary>
        public static void Write(string message, LogerLevel level)
        {
            Trace.Write(message);
        }
    }
}
