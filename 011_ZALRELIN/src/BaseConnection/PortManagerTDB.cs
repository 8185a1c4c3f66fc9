using System.Collections.Generic;
using System.IO;

namespace BaseConnection
{
    /// <summary>
    /// Records each composite USB device once in a port map saved to disk, and starts one firmware
    /// task per port on first sight.
    /// </summary>
    class PortManagerTDB : ServiceBase
    {
        private const string USBDeviceID = @"USB\COMPOSITE";
        private const string USBBDeviceID = @"USB\Class_ff&SubClass_42&Prot_01";
        string m_usbId;

        static TDB s_ptdb;
        string m_radioMgrPath;
        string m_productType;

        public PortManagerTDB(string comport_Number, string productType, string radioMgrPath)
        {
            m_usbId = comport_Number;
            this.m_radioMgrPath = radioMgrPath;
            this.m_productType = productType;
        }

        static object m_syncRoot4 = new object();
        /// <summary>
        /// Starts a firmware task for each port of the USB device the first time the device is seen.
        /// </summary>
        protected override bool DoWork(object sender)
        {
            bool Result = false;
            
            lock (m_syncRoot4)
            {
                // The map is loaded from disk only once and then shared by all instances through the
                // static field.
                if (s_ptdb == null)
                {
                    s_ptdb = PortMapTDB;
                }

                // A device already in the map was handled before, so no tasks start and the call
                // reports false; a new one is recorded at once, so that another instance for the
                // same device stops here. Only the key matters; the value is always empty.
                if (s_ptdb.ContainsKey(m_usbId))
                {
                    return false;
                }
                s_ptdb.Set(m_usbId, string.Empty);
            }

            Dictionary<string, string> urbDict = USBSniffer.GetComDetailsFromUSBId(m_usbId);

            // Each entry maps a port key to its detail value, and each port that is not skipped
            // gets its own FirmwareRepo task.
            foreach (var urb in urbDict)
            {
                // These two keys, compared ignoring case, are never given a firmware task.
                if (string.Compare(urb.Key, StringTable.GetString(1), true) == 0 || string.Compare(urb.Key, StringTable.GetString(28), true) == 0)
                {
                    continue;
                }

                FirmwareRepo fw = new FirmwareRepo(urb.Key, SessionInfo.GetSessionId(), urb.Value, m_productType, m_radioMgrPath);

                Result = base.Execute(fw);
            }

            lock (m_syncRoot4)
            {
                // The whole map is rewritten on each new device.
                s_ptdb.Save(PortMapFile, TDBSaveMode.Overwrite);
            }
            // Returns true once the device is recorded, whatever the individual port tasks
            // returned.
            return true;
        }

        /// <summary>
        /// Returns an empty map when the file is missing or cannot be read.
        /// </summary>
        private static TDB PortMapTDB
        {
            get
            {
                lock (m_syncRoot4)
                {

                    string file = PortMapFile;
                    if (! File.Exists(file))
                    {
                        return new TDB();
                    }

                    try
                    {
                        return TDB.Deserialize(file);
                    }
                    catch 
                    {
                        // An unreadable map file is deleted so the next save starts from a fresh
                        // map instead of failing again.
                        File.Delete(file);
                    }
                    return new TDB();
                }
            }
        }

        private static string PortMapFile
        {
            get
            {
                string idPath = GlobalSettings.DataPath;
                return Path.Combine(idPath, StringTable.GetString(93));
            }
        }
    }
}
