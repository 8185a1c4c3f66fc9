/*
 * Reads, writes and removes pairing records and the init environment string, trying the local
 * agent through RCF first and falling back to files on disk when the agent call fails. Pair
 * records go to the agent as binary-encoded property lists, but the file fallback writes them as
 * XML, and reads from a file return the raw bytes. The Local variants and SetInitEnv use only
 * files, with paths built per platform by GetPairingFilePath and GetConfigPath. File errors are
 * caught, logged and reported as false.
 */
using System;
using System.Text;
using System.IO;

namespace A
{
    public static class UserPref
    {
        private const String kConfKey = "_pairing";

        public static bool GetPairRecord(String aKey, out byte[] aPlist) {
            bool ret = false;
            aPlist = null;
            // The using block disposes the RCF, closing its connection before the file fallback
            // runs.
            using (var rcf = new RCF()) {
                ret = rcf.GetProperty(aKey, out aPlist);
            }
            if (!ret) {
                try {
                    string fileName = GetPairingFilePath(aKey);
                    if (File.Exists(fileName)) {
                        using (FileStream fileStream = File.OpenRead(fileName)) {
                            // The buffer is sized from the file length and filled by a single
                            // Read. The call succeeds only if that one Read returns every byte.
                            aPlist = ZDF.I((int)(fileStream.Length));
                            ret = fileStream.Read(aPlist, 0, aPlist.Length) == aPlist.Length;
                        }
                    }
                } catch (Exception ex) {
                    VPK.Log(XDF.I(40833), ex);
                }
            }
            return ret;
        }

        public static QCF GetPairRecord(String aKey) {
            byte[] plist;
            if (GetPairRecord(aKey, out plist)) {
                // This returns null when neither the agent nor the file supplied the record.
                return new QCF(plist, false);
            }
            return null;
        }

        public static bool SetPairRecord(String aKey, QCF aPairRecord) {
            return UserPref.SetPairRecord(aKey, aPairRecord.AsDict(true));
        }

        public static bool SetPairRecord(String aKey, TQK aDict) {
            bool ret = false;
            // The dictionary is encoded as binary for the agent, while the fallback below writes
            // the same dictionary as XML.
            byte[] data = new VQK(aDict).Encode(XQK.kBinaryEncodeFlag);
            using (RCF rcf = new RCF()) {
                ret = rcf.SetProperty(aKey, data);
            }
            if (!ret) {
                String fileName = GetPairingFilePath(aKey);
                ret = WritePairRecord(fileName, aDict);
            }
            return ret;
        }

        public static bool SetLocalPairRecord(String aKey, QCF aPairRecord) {
            TQK dict = aPairRecord.AsDict(true);
            // The key gets the XDF.I(40880) suffix, so local records live in separate files from
            // the agent-fallback ones. The agent is never contacted here.
            String fileName = GetPairingFilePath(aKey + XDF.I(40880));
            return WritePairRecord(fileName, dict);
        }

        public static bool WritePairRecord(String fileName, TQK aDict) {
            bool ret = false;
            try {
                var fileInfo = new FileInfo(fileName);
                // Missing parent directories are created first, so Write can create the file.
                if (!fileInfo.Directory.Exists) {
                    fileInfo.Directory.Create();
                }
                aDict.Write(fileName, XQK.kXMLEncodeFlag);
                ret = true;
            } catch (Exception ex) {
                VPK.Log(XDF.I(40897), ex);
            }
            return ret;
        }

        public static bool RemovePairRecord(String aKey) {
            bool result = false;
            using (var rcf = new RCF()) {
                result = rcf.DeleteProperty(aKey);
            }
            if (!result) {
                try {
                    String fileName = GetPairingFilePath(aKey);
                    var fileInfo = new FileInfo(fileName);
                    if (fileInfo.Exists) {
                        fileInfo.Delete();
                    }
                    // A missing file counts as removed, so the result is true whenever no
                    // exception occurs.
                    result = true;
                } catch (Exception ex) {
                    VPK.Log(XDF.I(40897), ex);
                }
            }
            return result;
        }

        public static bool RemoveLocalPairRecord(String aKey) {
            bool ret = false;
            try {
                String fileName = GetPairingFilePath(aKey + XDF.I(40880));
                var fileInfo = new FileInfo(fileName);
                if (fileInfo.Exists) {
                    fileInfo.Delete();
                }
                ret = true;
            } catch (Exception ex) {
                VPK.Log(XDF.I(40897), ex);
            }
            return ret;
        }

        public static bool GetInitEnv(out string aInitEnv) {
            bool ret = false;
            using (RCF rcf = new RCF()) {
                ret = rcf.GetInitEnv(out aInitEnv);
            }
            if (!ret) {
                try {
                    String fileName = GetConfigPath();
                    if (File.Exists(fileName)) {
                        VQK xpList = VQK.Read(fileName, XQK.kAutoDetect);
                        // The fallback reads the config file in whatever encoding is detected, and
                        // it succeeds only for a non-empty value.
                        aInitEnv = xpList.Items[0].AsDict.GetString(XDF.I(32778));
                        ret = !String.IsNullOrEmpty(aInitEnv);
                    }
                } catch (Exception ex) {
                    VPK.Log(XDF.I(40944), ex);
                }
            }
            return ret;
        }

        public static string GetPairingFilePath(string key) {
            // Windows places the file under the common application data folder. Other platforms
            // insert the key into a fixed format string.
            if (SOK.isWin) {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    , String.Format(XDF.I(40989), key));
            } else if (SOK.isMac) {
                return String.Format(XDF.I(41038), key);
            } else {
                return String.Format(XDF.I(41091), key);
            }
        }

        private static string GetConfigPath() {
            if (SOK.isWin) {
                return Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    , XDF.I(41146));
            } else if (SOK.isMac) {
                return XDF.I(41227);
            } else {
                return XDF.I(41312);
            }
        }

        public static String GetUniqueID() {
            return COK.GuidToString(Guid.NewGuid());
        }

        public static bool SetInitEnv(string aInitEnv) {
            bool ret = false;
            try {
                // This writes only to the config file and never contacts the agent, unlike
                // GetInitEnv. The file receives a new dictionary that holds only this value.
                String fileName = GetConfigPath();
                var fileInfo = new FileInfo(fileName);
                if (!fileInfo.Directory.Exists) {
                    fileInfo.Directory.Create();
                }
                TQK cfDict = new TQK();
                cfDict.SetValue(XDF.I(32778), aInitEnv);
                cfDict.Write(fileName, XQK.kXMLEncodeFlag);

                ret = true;
            } catch (Exception ex) {
                VPK.Log(XDF.I(40944), ex);
            }
            return ret;
        }
    }
}
