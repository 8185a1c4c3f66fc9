/*
 * Holds a log entry's stored fields as a nested record type that LogEntry's constructors and
 * properties read and write; its constructor gives fy a ten-slot array, which both LogEntry
 * constructors replace.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    internal partial class LogEntry : GTB<LogEntry.LogEntryRecord>, IMessageThread, IDeviceItem, IIntIdentifiable, ISyncItem
    {
        #region Internal Methods
        public class LogEntryRecord : HTB // data
        {
            public int I;
            public int Z;
            public int AB;
            public string fv;
            public DateTime fw;
            public bool fx;
            public string[] fy;
            public JEI[] fz;

            public LogEntryRecord()
            {
                this.fy = new string[10];
            }
        }
        #endregion
    }
}
