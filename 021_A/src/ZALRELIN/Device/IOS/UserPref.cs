using System;
using System.Text;
using System.IO;


using ZALRELIN.Serialization;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// Pairing records and the system BUID come from the daemon first, with lockdown files as
    /// fallback.
    /// </summary>
    public static class UserPref
    {
        private const string suffix_pairing = "_pairing";

        #region Methods - Pair Data and Pair Record

        /// <summary>
        /// On any daemon failure the whole lockdown file is read instead. A missing file returns
        /// false. Read errors are logged and return false.
        /// </summary>
        public static bool ReadPairData(string udid, out byte[] pairData)
        {
            bool isOK = false;
            pairData = null;

            using (USBMuxdClient client = new USBMuxdClient())
            {
                isOK = client.usbmuxd_read_pair_record(udid, out pairData);
            }

            if (!isOK)
            {
                try
                {
                    string fileName = GetPairRecordPath(udid);
                    if (File.Exists(fileName))
                    {
                        using (FileStream fs = File.OpenRead(fileName))
                        {
                            pairData = new byte[fs.Length];
                            // Succeeds only if a single Read fills the buffer.
                            isOK = fs.Read(pairData, 0, pairData.Length) == pairData.Length;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ZALRELIN.Common.Loger.WriteLine("Read PairRecord Error: ", ex);
                }
            }

            return isOK;
        }

        /// <summary>
        /// Null when nothing could be read. Data that cannot be parsed gives a record marked
        /// invalid, not null.
        /// </summary>
        public static PairRecordData ReadPairRecord(string udid)
        {
            if (ReadPairData(udid, out var data))
            {
                return new PairRecordData(data, false);
            }

            return null;
        }

        public static bool SavePairRecord(string udid, PairRecordData pairData)
        {
            // Saves the completed form, including private keys and the escrow bag.
            return SavePairRecord(udid, pairData.ToPList(true));
        }

        /// <summary>
        /// The daemon receives XML. The file fallback writes binary, and it also runs when the
        /// daemon is reachable but refuses.
        /// </summary>
        public static bool SavePairRecord(string udid, NSDictionary pairDict)
        {
            bool isOK = false;
            NSPropertyList pairPlist = new NSPropertyList(pairDict);

            byte[] data = pairPlist.GetBytes(NSPropertyListFormat.Xml);
            using (USBMuxdClient client = new USBMuxdClient())
            {
                isOK = client.usbmuxd_save_pair_record(udid, data);
            }

            if (!isOK)
            {
                string fileName = GetPairRecordPath(udid);
                isOK = SavePairRecordFile(fileName, pairDict);
            }

            return isOK;
        }

        /// <summary>
        /// The "_pairing" record is only written to a file, never sent to the daemon.
        /// </summary>
        public static bool SavePairingRecord(string udid, PairRecordData pairRecord)
        {
            NSDictionary pairData = pairRecord.ToPList(true);
            string fileName = GetPairRecordPath(udid + suffix_pairing);

            return SavePairRecordFile(fileName, pairData);
        }

        public static bool SavePairRecordFile(string fileName, NSDictionary pairDict)
        {
            bool isOK = false;

            try
            {
                FileInfo fi = new FileInfo(fileName);
                // A missing lockdown directory is created. Errors such as denied access are logged
                // and give false.
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }

                pairDict.Save(fileName, NSPropertyListFormat.Binary);
                isOK = true;
            }
            catch (Exception ex)
            {
                ZALRELIN.Common.Loger.WriteLine("Save PairRecord Error: ", ex);
            }

            return isOK;
        }

        /// <summary>
        /// True if the daemon deleted the record, or the file is absent or removed. False only if
        /// deleting the file throws.
        /// </summary>
        public static bool DeletePairRecord(string udid)
        {
            bool isOk = false;

            using (USBMuxdClient client = new USBMuxdClient())
            {
                isOk = client.usbmuxd_delete_pair_record(udid);
            }

            if (!isOk)
            {
                try
                {
                    string fileName = GetPairRecordPath(udid);
                    FileInfo fi = new FileInfo(fileName);
                    if (fi.Exists)
                    {
                        fi.Delete();
                    }

                    isOk = true;
                }
                catch (Exception ex)
                {
                    ZALRELIN.Common.Loger.WriteLine("Save PairRecord Error: ", ex);
                }
            }

            return isOk;
        }

        public static bool DeletePairingRecord(string udid)
        {
            bool isOk = false;
            try
            {
                string fileName = GetPairRecordPath(udid + suffix_pairing);
                FileInfo fi = new FileInfo(fileName);
                if (fi.Exists)
                {
                    fi.Delete();
                }

                isOk = true;
            }
            catch (Exception ex)
            {
                ZALRELIN.Common.Loger.WriteLine("Save PairRecord Error: ", ex);
            }

            return isOk;
        }

        #endregion

        #region Methods - SystemBUID

        /// <summary>
        /// Falls back to SystemConfiguration.plist. A missing or empty SystemBUID counts as
        /// failure.
        /// </summary>
        public static bool ReadSystemBuid(out string buid)
        {
            bool isOK = false;

            using(USBMuxdClient client = new USBMuxdClient())
            {
                isOK = client.usbmuxd_read_buid(out buid);
            }

            if (!isOK)
            {
                try
                {
                    string fileName = GetSystemConfigurationPath();
                    if (File.Exists(fileName))
                    {
                        NSPropertyList plist = NSPropertyList.FromFile(fileName, NSPropertyListFormat.Old);
                        buid = plist.ContentDict.TryGetString("SystemBUID");
                        isOK = !string.IsNullOrEmpty(buid);
                    }
                }
                catch (Exception ex)
                {
                    ZALRELIN.Common.Loger.WriteLine("Get SystemBuid Error: ", ex);
                }
            }

            return isOK;
        }

        #endregion

        #region Methods - Utils
        /// <summary>
        /// Lockdown directory per platform. udid is used unchanged as the file name, so the
        /// suffixed pairing name maps to a sibling file.
        /// </summary>
        public static string GetPairRecordPath(string udid)
        {
            if (ZALRELIN.Common.OSUtils.IsWindows)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), String.Format("Apple\\Lockdown\\{0}.plist", udid));
            }
            else if (ZALRELIN.Common.OSUtils.IsMacOSX)
            {
                return String.Format("/var/db/lockdown/{0}.plist", udid);
            }
            else
            {
                return String.Format("/var/lib/lockdown/{0}.plist", udid);
            }
        }

        private static string GetSystemConfigurationPath()
        {
            if (ZALRELIN.Common.OSUtils.IsWindows)
            {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Apple\\Lockdown\\SystemConfiguration.plist");
            }
            else if (ZALRELIN.Common.OSUtils.IsMacOSX)
            {
                return "/var/db/lockdown/SystemConfiguration.plist";
            }
            else
            {
                return "/var/lib/lockdown/SystemConfiguration.plist";
            }
        }

        public static string GenerateSystemBuid()
        {
            return ZALRELIN.Common.GuidHelper.ToUUIDString(Guid.NewGuid());
        }

        /// <summary>
        /// Writes only the file, never the daemon. It replaces SystemConfiguration.plist with a
        /// dictionary holding just SystemBUID.
        /// </summary>
        public static bool SaveSystemBuid(string buid)
        {
            bool isOK = false;
            try
            {
                string fileName = GetSystemConfigurationPath();
                FileInfo fi = new FileInfo(fileName);
                if (!fi.Directory.Exists)
                {
                    fi.Directory.Create();
                }

                NSDictionary dict = new NSDictionary();
                dict.Add("SystemBUID", buid);
                dict.Save(fileName, NSPropertyListFormat.Binary);

                isOK = true;
            }
            catch (Exception ex)
            {
                ZALRELIN.Common.Loger.WriteLine("Get SystemBuid Error: ", ex);
            }

            return isOK;
        }
        #endregion
    }
}
