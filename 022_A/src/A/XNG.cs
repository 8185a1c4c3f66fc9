/*
 * Keeps a local cache of a connected player's main database, smart database and the database held
 * in sdDatabase, which also drives artwork, and lets callers read and change tracks and playlists
 * through it before writing the cache back to the device. The constructor works out device and
 * cache paths from the model name and copies the main database file locally. I(bool, JKG) pulls
 * files, reopens the databases, and rebuilds the in-memory track and playlist lists that lookups
 * and filters read. Every change method runs between Z() and AB(): Z raises updateDepth, and when
 * AB brings it back to zero it rebuilds playlists, saves the databases and pushes them to the
 * device, then clears the queued operations and transfers. AC and CC hold back and then release
 * that final push.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Syromex.Multimedia.MediaInfo;
using TagLib;

namespace A
{
    // 装置の接続状態から, 端末を使用する準備が整っているかどうかを管理する
    internal class XNG : VMG, HMG, IDisposable
    {
        #region member values
        /// <summary>
        /// Forward-slash path under the device root that CreateDeviceMediaPath extends with a
        /// random folder and file name; the backslash constants below are joined with Path.Combine
        /// instead.
        /// </summary>
        private const string Z_DB_Dir_Music = "/iPod_Control/Music/";
        /// <summary>
        /// Main database file relative to the device root, used for every model except nano34g,
        /// nano35g and nano37g, which use the CDB name below together with dbFormat 1.
        /// </summary>
        private const string Z_DB_Name = @"iPod_Control\iTunes\iTunesDB";
        private const string Z_DB_Name_cdb = @"iPod_Control\iTunes\iTunesCDB";
        /// <summary>
        /// Device file behind deviceSdPath; a pull copies it to localSdPath for parsing, and AB
        /// writes it back when a batch commits.
        /// </summary>
        private const string Z_DB_Name_sd = @"iPod_Control\iTunes\iTunesSD";
        /// <summary>
        /// Bare file name joined directly to the device root for deviceSmartDbPath, and to the
        /// per-model cache folder in IC(JLG, ...).
        /// </summary>
        private const string Z_DB_Name_itdb = @"iTunesDB";
        private const string Z_Artwork_Dir = @"iPod_Control\Artwork\";
        /// <summary>
        /// Used both under the device root and inside the local cache folder; the constructor
        /// empties the local one and recreates it as a directory.
        /// </summary>
        private const string Z_Artwork_DB = @"iPod_Control\Artwork\ArtworkDB";
        /// <summary>
        /// Minimum gap in milliseconds between two unforced refreshes in I(bool, JKG); calls inside
        /// the gap report success without reloading anything.
        /// </summary>
        private const int Z_HID_CACHE_CHECK_INTERVAL_MS = 5000;

        /// <summary>
        /// Taken from the device info and used for both device paths and several local cache paths;
        /// the other local files are handled with System.IO directly.
        /// </summary>
        private NMG fileSystem;
        /// <summary>
        /// Open database handle; null until OpenDatabase or ReloadDatabase succeeds, and several
        /// public methods open it on first use.
        /// </summary>
        private JLG database;
        /// <summary>
        /// Loaded only when hasSmartDatabase is true, and written to localSmartDbPath when AB
        /// reaches depth zero.
        /// </summary>
        private KLG smartDatabase;
        private string modelName;
        private string deviceSerial;
        /// <summary>
        /// 0 for the main database layout and 1 for the CDB file; passed to every open and reload
        /// so it must match the file chosen for deviceDbPath.
        /// </summary>
        private int dbFormat;
        /// <summary>
        /// Environment.TickCount of the last refresh attempt; it is also updated when a refresh is
        /// skipped, so the 5000 ms window restarts on each call.
        /// </summary>
        private int lastRefreshTick;
        private string localDbPath;
        private string localSmartDbPath;
        private string deviceSdPath;
        private string deviceArtworkPath;
        private string localArtworkPath;
        private string localTempSdPath;
        private string localSdPath;
        private string localDbBufferPath;
        private string deviceDbPath;
        private string deviceSmartDbPath;
        private string deviceRoot;
        /// <summary>
        /// Object built by LoadSdDatabase from the local SD copy; the previous one is released with
        /// Marshal.ReleaseComObject before a new parse replaces it.
        /// </summary>
        private ELG sdDatabase;
        /// <summary>
        /// Filled by LoadMountPoints; every entry ends in a backslash unless it contains a forward
        /// slash, and the list goes to the artwork add and remove calls.
        /// </summary>
        private List<string> mountPoints;
        /// <summary>
        /// Follows the parse result in LoadSdDatabase, and is cleared during JB and during the
        /// smart-database save in AB; while false, PushDatabaseFiles skips the SD file and LB
        /// refuses artwork reads.
        /// </summary>
        private bool sdLoaded;
        /// <summary>
        /// Makes LoadMountPoints run only after the first successful parse; later parses keep the
        /// list they find.
        /// </summary>
        private bool mountPointsLoaded;
        private string statusText;
        private int trackCount;
        /// <summary>
        /// Running sum of the FK sizes added by LoadTracks.
        /// </summary>
        private long totalSize;
        /// <summary>
        /// Nesting count for Z()/AB(); the commit runs only when AB takes it from 1 back to 0.
        /// </summary>
        private int updateDepth;
        /// <summary>
        /// Operations queued by the change methods; while this list or pendingTransfers is
        /// non-empty, BB is true and unforced refreshes are skipped.
        /// </summary>
        private List<RNG> pendingOperations;
        private List<TNG> pendingTransfers;
        /// <summary>
        /// Every loaded track; audioTracks and videoTracks hold the same objects, split by the PB
        /// kind set in LoadTracks.
        /// </summary>
        private List<OLG> tracks;
        private List<OLG> videoTracks;
        private List<OLG> audioTracks;
        private List<LNG> playlists;
        private RQK libraryEntries;
        /// <summary>
        /// True only when the normalised model name contains nano34g; enables smart-database load,
        /// save and push, and the 3 argument in CreateDeviceMediaPath.
        /// </summary>
        private bool hasSmartDatabase;
        /// <summary>
        /// When 1, SaveDatabase writes with the lowercased DeviceId instead of deviceSerial.
        /// </summary>
        private int idMode;
        /// <summary>
        /// Family number from the device info; values from 128 to 133 inclusive make LoadSdDatabase
        /// skip parsing.
        /// </summary>
        private int deviceFamily;
        /// <summary>
        /// Index given to the next track that OB appends; LoadTracks leaves it equal to the loaded
        /// track count.
        /// </summary>
        private int nextTrackIndex;
        /// <summary>
        /// False only while PullDatabaseFiles runs; refreshes and LB check it and back off during a
        /// copy.
        /// </summary>
        private bool copyIdle;
        private GNG deviceInfo;
        /// <summary>
        /// Set by AC and cleared by CC; while true, SaveDatabase and AB change only local files and
        /// leave the push to CC.
        /// </summary>
        private bool deferCommit;

        /// <summary>
        /// Builds every device and cache path from the device info, clears stale local copies and
        /// copies the device's main database to localDbPath; no database is opened here.
        /// </summary>
        public XNG(GNG I)
        {
            sdLoaded = true;
            pendingOperations = new List<RNG>();
            pendingTransfers = new List<TNG>();
            videoTracks = new List<OLG>();
            audioTracks = new List<OLG>();

            VPK.I(MRG.I(16790), UPK.Verbose);

            libraryEntries = new RQK();
            fileSystem = I.TB;
            deviceInfo = I;

            deviceRoot = I.QB;
            deviceFamily = I.XB;
            deviceSerial = I.FB;
            modelName = I.JB;
            hasSmartDatabase = false;

            idMode = I.hd;
            mountPoints = new List<string>();

            // Per-device cache folder built from BRG.I and the device's FB value; every local path
            // below sits inside it.
            string Z_Local_Cache_Dir = ZOK.I(BRG.I, I.FB, "");

            if (!Directory.Exists(Z_Local_Cache_Dir))
            {
                try
                {
                    DirectoryInfo _di = Directory.CreateDirectory(Z_Local_Cache_Dir);
                }
                catch (Exception ex)
                {
                    VPK.I("fail to create the device cache dir: " + Z_Local_Cache_Dir, ex);

                    try
                    {
                        // When creating the folder fails, one retry uses the same name with ".1"
                        // appended; the paths below use whichever name was tried last, whether or
                        // not it was created.
                        Z_Local_Cache_Dir = Z_Local_Cache_Dir + ".1";

                        DirectoryInfo _di = Directory.CreateDirectory(Z_Local_Cache_Dir);
                    }
                    catch (Exception ex_1)
                    {
                        VPK.I("fail to create the device cache dir: " + Z_Local_Cache_Dir, ex_1);
                    }
                }
            }

            dbFormat = 0;

            // Normalised name for the model checks, e.g. "Nano 34G" becomes "nano34g", so case and
            // spaces do not matter.
            string temp_device_name = modelName.Trim().ToLower().Replace(" ", String.Empty);
            if (temp_device_name.Contains("nano34g")
             || temp_device_name.Contains("nano35g")
             || temp_device_name.Contains("nano37g"))
            {
                deviceDbPath = Path.Combine(I.QB, Z_DB_Name_cdb);
                dbFormat = 1;
            }
            else
            {
                deviceDbPath = Path.Combine(I.QB, Z_DB_Name);
                dbFormat = 0;
            }

            deviceSmartDbPath = Path.Combine(I.QB, Z_DB_Name_itdb);

            // This match is on the same normalised name. The smart database is created on the
            // device only when it is absent.
            if (temp_device_name.Contains("nano34g"))
            {
                if (!File.Exists(deviceSmartDbPath))
                {
                    bool f_a = ULG.I(deviceSmartDbPath, modelName);
                }
            }

            localSmartDbPath = Path.Combine(Z_Local_Cache_Dir, MRG.I(17147));

            // The local smart copy is removed so the next pull starts from the device file; a
            // failed delete is ignored.
            try
            {
                if (File.Exists(localSmartDbPath))
                {
                    File.Delete(localSmartDbPath);
                }
            }
            catch (System.Exception)
            {
            }

            deviceSdPath = Path.Combine(I.QB, Z_DB_Name_sd);

            deviceArtworkPath = Path.Combine(I.QB, Z_Artwork_DB);

            localArtworkPath = Path.Combine(Z_Local_Cache_Dir, Z_Artwork_DB);

            // The local artwork cache is reset to an empty directory on each construction; any
            // failure is ignored.
            try
            {
                if (Directory.Exists(localArtworkPath))
                {
                    Directory.Delete(localArtworkPath, true);
                }

                DirectoryInfo _di_art = Directory.CreateDirectory(localArtworkPath);
            }
            catch (Exception)
            {
            }

            localDbBufferPath = Path.Combine(Z_Local_Cache_Dir, "iPodDBBuffer");

            localTempSdPath = Path.Combine(Z_Local_Cache_Dir, "iTunesTempDB.sd");

            localSdPath = Path.Combine(Z_Local_Cache_Dir, "iTunesSD.cd");
            // These two deletions are not inside a try, so an IO error here leaves the constructor
            // with an exception.
            if (File.Exists(localSdPath))
            {
                File.Delete(localSdPath);
            }

            localDbPath = Path.Combine(Z_Local_Cache_Dir, MRG.I(17391));
            if (File.Exists(localDbPath))
            {
                File.Delete(localDbPath);
            }

            // Same normalisation as above; only nano34g gets the smart database, although nano35g
            // and nano37g share the CDB format.
            string temp_match_name = modelName.Trim().ToLower().Replace(" ", String.Empty);
            if (temp_match_name.Contains("nano34g"))
            {
                hasSmartDatabase = true;
            }

            tracks = new List<OLG>();
            playlists = new List<LNG>();

            mountPoints = new List<string>();

            copyIdle = true;
            statusText = string.Empty;

            // Gives OpenDatabase, which is handed localDbPath, a file to work from; when the
            // device file is absent nothing is copied and the call still counts as success.
            bool f_copy = CopyFile(deviceDbPath, localDbPath);
        }

        /// <summary>
        /// Copies local files to the device in order: main database, smart database when used, then
        /// the SD file when sdLoaded is true and no smart database is used. Each copy overwrites
        /// b_write_ids, so the result reflects the last copy attempted; e.g. a failed main copy
        /// followed by a good SD copy returns true.
        /// </summary>
        private bool PushDatabaseFiles()
        {
            bool b_write_ids = false;

            try
            {
                b_write_ids = CopyFile(localDbPath, deviceDbPath);

                if (hasSmartDatabase)
                {
                    b_write_ids = CopyFile(localSmartDbPath, deviceSmartDbPath);
                }

                if (sdLoaded && !hasSmartDatabase)
                {
                    if (fileSystem.GB(localArtworkPath))
                    {
                        if (!fileSystem.GB(deviceArtworkPath))
                            fileSystem.EB(deviceArtworkPath);
                    }

                    b_write_ids = CopyFile(localSdPath, deviceSdPath);
                }
            }
            catch (System.Exception)
            {
                b_write_ids = false;
            }

            return b_write_ids;
        }

        /// <summary>
        /// Fills mountPoints from sdDatabase. Returns false, keeping the old list, when there is no
        /// parsed object or JNG.I gives no entries. Entries without a forward slash get a trailing
        /// backslash, e.g. "E:" becomes "E:\" while "/Volumes/X" stays as it is.
        /// </summary>
        private bool LoadMountPoints()
        {
            if (sdDatabase == null)
            {
                return false;
            }

            string[] z_mountpoints = null;
            JNG.I(sdDatabase, out z_mountpoints);

            if (z_mountpoints != null)
            {
                if (z_mountpoints.Length > 0)
                {
                    mountPoints.Clear();
                    mountPoints.AddRange(z_mountpoints);

                    for (int i = 0; i < mountPoints.Count; i++)
                    {
                        mountPoints[i] = !mountPoints[i].Contains("/") ? (mountPoints[i] + @"\") : mountPoints[i];
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true at the first prefix the path starts with; a null or empty path, an empty
        /// array, and null or empty prefixes never match. string.StartsWith(string) here compares
        /// case-sensitively using the current culture.
        /// </summary>
        private bool StartsWithAny(string path, string[] prefixes)
        {
            if (string.IsNullOrEmpty(path))
                return false;

            if (prefixes.Length <= 0)
                return false;

            bool _Rv = false;
            foreach (string z in prefixes)
            {
                if (string.IsNullOrEmpty(z))
                    continue;

                if (path.StartsWith(z))
                {
                    _Rv = true;
                    break;
                }
            }

            return _Rv;
        }

        /// <summary>
        /// Copies the device SD file over localSdPath; true also when the device file is absent,
        /// because CopyFile skips missing sources.
        /// </summary>
        private bool PullSdDatabase()
        {
            return CopyFile(deviceSdPath, localSdPath);
        }

        /// <summary>
        /// Refreshes local copies from the device. Each flag starts true, so a skipped copy counts
        /// as success: with includeSd true and includeMain false, as the refresh calls it, the
        /// result is true when the SD copy and, for smart models, the smart copy both succeed.
        /// copyIdle is false for the whole copy, so refreshes and artwork reads back off meanwhile.
        /// </summary>
        private bool PullDatabaseFiles(bool includeSd = false, bool includeMain = true)
        {
            bool b_copy_1 = true;
            bool b_copy_2 = true;
            bool b_copy_3 = true;
            bool b_copy_4 = true;

            bool b_copy = false;

            copyIdle = false;

            try
            {
                if (fileSystem.IB(deviceDbPath))
                {
                    if (includeMain)
                    {
                        b_copy_1 = CopyFile(deviceDbPath, localDbPath);
                    }
                }

                if (fileSystem.IB(deviceSdPath))
                {
                    if (includeSd)
                        b_copy_2 = PullSdDatabase();
                }

                if (hasSmartDatabase)
                {
                    if (fileSystem.IB(deviceSmartDbPath))
                    {
                        b_copy_3 = CopyFile(deviceSmartDbPath, localSmartDbPath);
                    }
                }

                if (b_copy_1 && b_copy_2 && b_copy_3 && b_copy_4)
                    b_copy = true;
            }
            catch (Exception e_i)
            {
                VPK.I("fail to pull itunes database, err:" + e_i.Message, UPK.Error);
            }

            // Restored after the catch, so an exception during the copy does not leave refreshes
            // and artwork reads blocked.
            copyIdle = true;

            return b_copy;
        }

        /// <summary>
        /// Overwrites target with source. A missing source copies nothing yet returns true; only an
        /// exception from File.Copy gives false, after logging.
        /// </summary>
        private bool CopyFile(string source, string target)
        {
            bool b_copy = true;
            try
            {
                if (File.Exists(source))
                {
                    File.Copy(source, target, true);
                }
            }
            catch (Exception e)
            {
                VPK.I("fail to copy file from device, err:" + e.Message, UPK.Error);

                b_copy = false;
            }

            return b_copy;
        }

        /// <summary>
        /// Opens the database on first use, passes the value from the first ULG.I call together
        /// with the argument to the second, saves, and pushes all database files. It does not use
        /// Z/AB, so CommitDatabase runs at once even inside a batch, although SaveDatabase still
        /// honours deferCommit. Nothing happens when the open fails.
        /// </summary>
        public void IC(string I)
        {
            bool b_copy = true;

            if (database == null)
            {
                b_copy = OpenDatabase(out database);
            }

            if (b_copy)
            {
                long _max_id = 0;
                ULG.I(database, out _max_id);
                bool _insert_f = ULG.I(database, _max_id, I);

                bool _save_f = SaveDatabase(database);

                bool _read_f = CommitDatabase();
            }
        }

        public bool IC(JLG I, bool Z, string AB, string BB, string CB, string DB, string EB, int FB)
        {
            try
            {
                if (Z)
                {
                    Z = ULG.I(1, BB, AB, CB, out I);
                    if (!Z)
                    {
                        return false;
                    }

                    bool _save_f = SaveDatabase(I);
                }

                string _devname = BB.Trim().ToLower().Replace(" ", String.Empty);
                if (_devname.Contains("nano34g")
                        || _devname.Contains("nano35g")
                        || _devname.Contains("nano37g"))
                {
                    string _cache_dir_1 = Path.Combine(DB, "Nano34g");

                    if (!Directory.Exists(_cache_dir_1))
                    {
                        DirectoryInfo _di = Directory.CreateDirectory(_cache_dir_1);
                    }

                    if (!File.Exists(Path.Combine(_cache_dir_1, Z_DB_Name_itdb)))
                    {
                        ULG.I(I, _cache_dir_1, BB, EB, FB);
                    }
                }
            }
            catch (Exception _e_1)
            {
                VPK.I("fail to sync the database to the CD, err: " + _e_1, UPK.Error);
            }

            return true;
        }

        /// <summary>
        /// Output is the ULG.vq string from the open database, or modelName when the database
        /// cannot be opened; false is returned only on an exception.
        /// </summary>
        public bool IC(out string I)
        {
            I = string.Empty;
            bool _f = true;

            try
            {
                if (database == null)
                {
                    _f = OpenDatabase(out database);
                }

                if (_f)
                {
                    I = ULG.vq(database);
                }
                else
                {
                    I = modelName;
                }

                VPK.I("iPodDevice info: " + I, UPK.Error);
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Replaces playlists with the list returned from the database and keeps the old one when
        /// no database is open. Clear runs on the previous list object before the reference
        /// changes, so any caller still holding that list sees it emptied.
        /// </summary>
        private void LoadPlaylists()
        {
            if (database == null)
            {
                VPK.I("try to populate artworkdb list, but ipoddatabase is empty", UPK.Verbose);
                return;
            }

            playlists.Clear();

            playlists = ULG.vp(database);

            VPK.I(string.Format("total {0} artwork mapping list was loaded", playlists.Count), UPK.Info);
        }

        /// <summary>
        /// Linear search of the cache by id, returning the first match or null; it finds only
        /// tracks loaded by LoadTracks or appended by OB.
        /// </summary>
        private OLG FindTrack(long trackId)
        {
            int i = 0;
            for (i = 0; i < tracks.Count; i++)
            {
                if (trackId == tracks[i].TB)
                {
                    return tracks[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the ids that ULG.I gives for I, keeping only those present in the cache whose RM
        /// fits a mask for Z. Null when the database cannot be opened; an empty array when nothing
        /// matches.
        /// </summary>
        public long[] IC(long I, PMG Z)
        {
            long[] z_track_ids = OSG.I(1);
            int z_track_count = 0;

            List<long> l_rv = new List<long>();

            bool b_r = true;
            if (database == null)
            {
                b_r = OpenDatabase(out database);
            }

            if (b_r)
            {
                ULG.I(I, database, out z_track_ids, out z_track_count);

                // Get track info
                int j = 0;
                int[] z_mask_array = GetTypeMasks(Z);

                for (j = 0; j < z_track_count; j++)
                {
                    OLG _t_data_temp = new OLG();
                    _t_data_temp = FindTrack(z_track_ids[j]);

                    if (_t_data_temp != null)
                    {
                        foreach (int z_mask in z_mask_array)
                        {
                            // Subset test, not equality: the track passes when all its RM bits lie
                            // inside the mask. E.g. RM 4 with mask 6 gives 4 & 6 = 4, a match, and
                            // RM 2 matches mask 6 as well; FilterTracks and the size sum test
                            // equality instead.
                            if ((int)_t_data_temp.RM == ((int)_t_data_temp.RM & z_mask))
                            {
                                l_rv.Add(_t_data_temp.TB);

                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                return null;
            }

            return l_rv.ToArray();
        }

        /// <summary>
        /// Rebuilds tracks, audioTracks and videoTracks from the open database, reading trackCount
        /// records by index and copying their fields into new OLG objects. Each track's bv is its
        /// record index, and nextTrackIndex ends equal to trackCount. With no database the lists
        /// keep their old content.
        /// </summary>
        private void LoadTracks()
        {
            if (database == null)
            {
                VPK.I("try to populate media database, but ipoddatabase is empty", UPK.Verbose);

                return;
            }

            nextTrackIndex = 0;
            tracks.Clear();
            audioTracks.Clear();
            videoTracks.Clear();

            trackCount = ULG.Z(database);

            for (int i = 0; i < trackCount; i++)
            {
                OLG _new_track_info = new OLG();

                UKG _track_temp = new UKG();

                int _int_temp = ULG.I(i, database, out _track_temp);

                _new_track_info.TB = _track_temp.I.I;
                _new_track_info.FK = (long)_track_temp.I.DB;
                _new_track_info.XCB = (int)_track_temp.I.aa;
                _new_track_info.WCB = _track_temp.I.ak;
                _new_track_info.JDB = _track_temp.I.an;

                // A zero raw value is skipped and the OLG default kept, while a nonzero one goes
                // through YNK.Z; the four checks below and the ae check follow the same rule.
                if (_track_temp.I.LB != 0u)
                {
                    _new_track_info.KDB = YNK.Z(_track_temp.I.LB);
                }

                if (_track_temp.I.MB != 0u)
                {
                    _new_track_info.LDB = YNK.Z(_track_temp.I.MB);
                }

                if (_track_temp.I.BB != 0ul)
                {
                    _new_track_info.RB = YNK.Z((long)_track_temp.I.BB);
                }

                if (_track_temp.I.CB != 0ul)
                {
                    _new_track_info.SB = YNK.Z((long)_track_temp.I.CB);
                }

                if (_track_temp.I.JB != 0ul)
                {
                    _new_track_info.PCB = YNK.Z((long)_track_temp.I.JB);
                }

                // RM is derived from the raw GB value through ULG.I, and QCB keeps the raw value;
                // the masks from GetTypeMasks are compared against RM.
                _new_track_info.RM = ULG.I((int)_track_temp.I.GB);
                // A raw ac of 1 gives QMG.Z and any other value gives QMG.AB; this decides whether
                // the track joins audioTracks or videoTracks.
                _new_track_info.PB = _track_temp.I.ac != 1 ? QMG.AB : QMG.Z;
                _new_track_info.QCB = (int)_track_temp.I.GB;

                _new_track_info.VCB = (int)_track_temp.I.z;
                _new_track_info.WM = (int)_track_temp.I.ad;
                _new_track_info.OCB = (int)_track_temp.I.v;
                _new_track_info.UCB = (int)_track_temp.I.w;
                _new_track_info.ZCB = (int)_track_temp.I.IB;
                _new_track_info.YCB = (int)_track_temp.I.HB;
                _new_track_info.PM = _track_temp.I.EB;
                _new_track_info.EDB = (int)_track_temp.I.ah;
                _new_track_info.FDB = (int)_track_temp.I.ai;
                _new_track_info.SCB = (int)_track_temp.I.af;

                if (_track_temp.I.ae != 0u)
                {
                    _new_track_info.ADB = YNK.Z(_track_temp.I.ae);
                }

                _new_track_info.GDB = (int)_track_temp.I.aj;
                _new_track_info.HDB = (int)_track_temp.I.ag;
                _new_track_info.RCB = (int)_track_temp.I.KB;

                _new_track_info.NDB = _track_temp.I.al;
                _new_track_info.ODB = _track_temp.I.am;

                _new_track_info.BE = _track_temp.be;

                // Stored names use ':' as the separator. One starting with ':' becomes a path
                // under the device root, e.g. ":a:b.mp3" becomes the root combined with "a\b.mp3"
                // on Windows; other names only have their colons replaced, and a lone ":" becomes
                // a single separator.
                string _media_filename = _track_temp.Z.Replace(':', Path.DirectorySeparatorChar);
                if (_track_temp.Z.StartsWith(":") && _track_temp.Z.Length > 1)
                {
                    _media_filename = Path.Combine(deviceInfo.QB, _track_temp.Z.Substring(1).Replace(':', Path.DirectorySeparatorChar));
                }

                _new_track_info.LB = _media_filename;

                _new_track_info.TM = _track_temp.AB;
                _new_track_info.SM = _track_temp.BB;
                _new_track_info.UM = _track_temp.CB;

                _new_track_info.CT = _track_temp.EB;

                _new_track_info.CDB = _track_temp.FB;
                _new_track_info.SM = _track_temp.BB;
                _new_track_info.BDB = _track_temp.IB;
                ((SMG)_new_track_info).NHB = _track_temp.JB;

                _new_track_info.RDB.Add(RRF.AlbumTitle, _track_temp.DB);
                _new_track_info.RDB.Add(RRF.Artist, _track_temp.KB);
                _new_track_info.RDB.Add(RRF.Genre, _track_temp.HB);
                _new_track_info.RDB.Add(RRF.Description, _track_temp.GB);
                _new_track_info.RDB.Add(RRF.TrackTitle, _track_temp.LB);

                totalSize += _new_track_info.FK;

                _new_track_info.bv = i;
                nextTrackIndex = i + 1;

                // Each track joins at most one kind list, with the video check first, and always
                // joins tracks.
                if ((_new_track_info.PB & QMG.AB) == QMG.AB)
                {
                    videoTracks.Add(_new_track_info);
                }
                else if ((_new_track_info.PB & QMG.Z) == QMG.Z)
                {
                    audioTracks.Add(_new_track_info);
                }

                tracks.Add(_new_track_info);
            }

            VPK.I("total media size is: " + tracks.Count.ToString(), UPK.Verbose);
        }

        /// <summary>
        /// Always returns 0, so InsertTrack places the track at the front of tracks; binName is not
        /// used.
        /// </summary>
        private int GetInsertIndex(string binName)
        {
            int _Rv = 0;

            return _Rv;
        }

        private void InsertTrack(OLG track)
        {
            int _insert_i = GetInsertIndex(track.BE);

            tracks.Insert(_insert_i, track);
        }

        /// <summary>
        /// Opens the database from the local copy and passes it, with a new stream on
        /// localDbPathBuffer, to ULG.Z; ReadBuffer reads that file back. database becomes null when
        /// fileSystem.IB fails for the local file or the open fails, and an exception is logged
        /// with database left as it was.
        /// </summary>
        private void LoadDatabase()
        {
            try
            {
                if (fileSystem.IB(localDbPath))
                {
                    bool _opened = OpenDatabase(out database);
                    if (_opened)
                    {
                        // FileMode.Create truncates any earlier buffer, and FileShare.None keeps
                        // other handles out until the stream is closed.
                        using (FileStream _fs_buffer = new FileStream(localDbBufferPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                        {
                            bool _dump_f = ULG.Z(database, _fs_buffer);
                        }
                    }
                    else
                    {
                        database = null;
                    }
                }
                else
                {
                    database = null;
                }
            }
            catch (Exception _err)
            {
                VPK.I("failed to load database, err: " + _err.Message, UPK.Error);
            }
        }

        /// <summary>
        /// Reads the whole buffer file and decodes it as UTF-8; content stays empty when the file
        /// is missing or any error occurs.
        /// </summary>
        private void ReadBuffer(out string content)
        {
            content = string.Empty;
            try
            {
                byte[] _buff;
                long _file_size = 0;

                if (File.Exists(localDbBufferPath))
                {
                    FileInfo _fi = new FileInfo(localDbBufferPath);
                    _file_size = _fi.Length;
                    _buff = new byte[_file_size];
                    FileStream _fs_sd = new FileStream(localDbBufferPath, System.IO.FileMode.Open);
                    int _readed_n = _fs_sd.Read(_buff, 0, (int)_file_size);
                    _fs_sd.Close();
                    content = Encoding.UTF8.GetString(_buff);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// content is always empty here; the text can be read with ReadBuffer after this runs.
        /// </summary>
        private void LoadDatabaseContent(out string content)
        {
            content = string.Empty;

            this.LoadDatabase();
        }

        /// <summary>
        /// Only fileSystem, localDbPath and dbFormat are passed, so the result depends on the local
        /// copy made by the constructor or by the last pull.
        /// </summary>
        private bool OpenDatabase(out JLG db)
        {
            return ULG.I(fileSystem, localDbPath, dbFormat, out db);
        }

        /// <summary>
        /// Adding the operation makes BB true; AB clears the list at depth zero.
        /// </summary>
        private bool QueueOperation(JKG operation)
        {
            pendingOperations.Add(new RNG(operation));

            return true;
        }

        /// <summary>
        /// The artwork bitmap is stored with the transfer so AB can dispose it when the batch ends.
        /// </summary>
        private bool QueueTransfer(long mediaId, string mediaKey, string devicePath, IDataSource source, Bitmap artwork, JKG operation)
        {
            pendingTransfers.Add(new TNG(mediaId, mediaKey, devicePath, source, artwork, operation));

            return true;
        }

        /// <summary>
        /// Sums ULG.Z over each mask of I, e.g. PMG.CB gives two calls, for 6 and 4. The database
        /// must already be open, because it is passed without a null check.
        /// </summary>
        public int IC(PMG I)
        {
            int _size_n = 0;
            int[] _type_masks = GetTypeMasks(I);
            foreach (int _file_type in _type_masks)
            {
                _size_n += ULG.Z(database, _file_type);
            }

            return _size_n;
        }

        /// <summary>
        /// Same sum written into I, but returns false with I = 0 when no database is open.
        /// </summary>
        public bool EB(out int I, PMG Z)
        {
            I = 0;

            if (database == null)
            {
                return false;
            }

            int[] _type_masks = GetTypeMasks(Z);
            foreach (int _file_type in _type_masks)
            {
                I = I + ULG.Z(database, _file_type);
            }

            return true;
        }

        /// <summary>
        /// Adds FK for each cached track whose RM equals one of the masks, counting each track
        /// once. Returns false with 0 when the database is null, even though the sum reads only the
        /// cache.
        /// </summary>
        public bool IC(out long I, PMG Z)
        {
            I = 0;

            if (database == null)
            {
                return false;
            }

            int _item_n = tracks.Count;

            int[] _type_masks = GetTypeMasks(Z);
            for (int i = 0; i < _item_n; i++)
            {
                foreach (int _f_mask in _type_masks)
                {
                    if ((int)tracks[i].RM == _f_mask)
                    {
                        I = I + tracks[i].FK;

                        break;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Runs the size sum and reports through AB: failure text with IHK.Failed, or
        /// IHK.Succeeded, then AB.OC() in both cases.
        /// </summary>
        public bool FB(out long I, PMG Z, JKG AB)
        {
            bool _rfv = this.IC(out I, Z);

            if (!_rfv)
            {
                AB.CB = "faile to get the capacity.";
                AB.SC = IHK.Failed;
            }
            else
            {
                AB.SC = IHK.Succeeded;
            }

            AB.OC();

            return _rfv;
        }

        /// <summary>
        /// Appends one TQK entry per matching track, named "library" with its ID, to
        /// libraryEntries; the collection is not cleared here, so repeated calls add repeated
        /// entries.
        /// </summary>
        public bool GB(PMG I)
        {
            SMG[] _media_list = HB(I);

            if (_media_list == null)
                return false;

            foreach (SMG _media in _media_list)
            {
                TQK _media_struct = new TQK();

                _media_struct.I("name", "library");
                _media_struct.Add("ID", _media.TB);

                libraryEntries.Add(_media_struct);
            }

            return true;
        }

        /// <summary>
        /// Bracketed by Z/AB, so the queued operation is committed when the outermost AB runs; the
        /// result of GB(I) is ignored, and true is returned unless an exception occurs.
        /// </summary>
        public bool GB(PMG I, JKG Z)
        {
            try
            {
                this.Z();

                bool _f = GB(I);

                QueueOperation(Z);

                return true;
            }
            catch (System.Exception _e_1)
            {
                VPK.I("网络设备资源库, 远程获取资源库发生异常" + _e_1.Message, UPK.Error);

                return false;
            }
            finally
            {
                AB();
            }
        }

        /// <summary>
        /// Returns cached tracks whose RM exactly equals one of the masks, each track at most once;
        /// e.g. PMG.CB yields masks 6 and 4, so a track with RM 2 is left out.
        /// </summary>
        private SMG[] FilterTracks(PMG type)
        {
            List<SMG> _media_list = new List<SMG>();

            int _item_n = tracks.Count;

            int[] _type_masks = GetTypeMasks(type);
            for (int i = 0; i < _item_n; i++)
            {
                foreach (int _f_mask in _type_masks)
                {
                    if ((int)tracks[i].RM == _f_mask)
                    {
                        _media_list.Add(tracks[i]);
                        break;
                    }
                }
            }

            return _media_list.ToArray();
        }

        /// <summary>
        /// Chooses by flags: both QMG.Z and QMG.AB give every track, AB alone gives videoTracks, Z
        /// alone gives audioTracks, and neither gives null. The arrays are new, but they hold the
        /// same track objects as the lists.
        /// </summary>
        public SMG[] HB(QMG I)
        {
            if ((I & QMG.Z) == QMG.Z)
            {
                if ((I & QMG.AB) == QMG.AB)
                    return tracks.ToArray();
            }

            if ((I & QMG.AB) == QMG.AB)
            {
                return videoTracks.ToArray();
            }

            if ((I & QMG.Z) == QMG.Z)
            {
                return audioTracks.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Logs, then filters by exact mask match; GB(PMG) and RebuildPlaylist reach the mask
        /// filter through this overload.
        /// </summary>
        public SMG[] HB(PMG I)
        {
            VPK.I(MRG.I(14708), UPK.Error);

            return FilterTracks(I);
        }

        /// <summary>
        /// Returns the cached object itself, so changes made to it show up in tracks; null when the
        /// id is not loaded.
        /// </summary>
        public SMG IB(long I)
        {
            foreach (OLG _track in tracks)
            {
                if (_track.TB == I)
                {
                    return _track;
                }
            }

            return null;
        }

        public bool JB(SMG I, JKG Z)
        {
            try
            {
                this.Z();

                if (database != null)
                {
                    sdLoaded = false;
                    bool _fr = ULG.I(database, I);
                    if (_fr)
                    {
                        int _item_i = tracks.FindIndex(m => m.TB == I.TB);
                        if (_item_i >= 0)
                        {
                            tracks[_item_i].BE = I.BE;
                        }
                    }
                }

                return QueueOperation(Z);
            }
            catch (System.Exception _e_1)
            {
                VPK.I("更新内容是发生异常: " + _e_1.Message, UPK.Error);
                return false;
            }
            finally
            {
                AB();
                sdLoaded = true;
            }
        }

        public bool KB(long I, JKG Z)
        {
            VPK.I("开始删除", UPK.Error);
            try
            {
                this.Z();

                SMG _track = IB(I);

                if (database != null && _track != null)
                {
                    bool _flr = ULG.AB(database, I);

                    if (hasSmartDatabase)
                    {
                        bool _file_locations_f = YLG.I(smartDatabase, _track);
                    }

                    bool _subdir_f = JNG.I(mountPoints.ToArray(), sdDatabase, _track.TB, 0, deviceArtworkPath);
                    bool _file_f = DeleteDeviceFile(_track.LB);

                    int _item_i = tracks.FindIndex(m => m.TB == I);
                    if (_item_i >= 0)
                    {
                        tracks.RemoveAt(_item_i);
                    }

                    int _pl_n;
                    // A 0 result is taken as success: OB supplies the playlist count and PB the id
                    // at each index.
                    if (database.OB(out _pl_n) == 0)
                    {
                        for (_item_i = 0; _item_i < _pl_n; _item_i++)
                        {
                            long _pl_id;
                            if (database.PB(_item_i, out _pl_id) == 0)
                            {
                                bool _f_rv = ULG.Z(database, _pl_id, I);
                            }
                        }
                    }

                    ULG.BB(database, I);
                }

                return QueueOperation(Z);
            }
            catch (System.Exception e)
            {
                VPK.I("更新内容是发生异常: " + e.Message, UPK.Error);
                return false;
            }
            finally
            {
                AB();
            }
        }

        /// <summary>
        /// Streams the track's device file into Z's stream through CRG with a 1048576-byte value,
        /// returning true once _dcf.I() returns. An unknown id, or a path failing fileSystem.IB,
        /// sets failure text and IHK.Failed and calls AB.OC(); on the success path AB.OC() is not
        /// called here.
        /// </summary>
        public bool MB(long I, IDataTarget Z, JKG AB)
        {
            SMG _media = IB(I);

            if (_media != null)
            {
                if (fileSystem.IB(_media.LB))
                {
                    using (Stream _fs_local = fileSystem.Z(_media.LB, MMG.Z))
                    {
                        using (Stream _stream = Z.FF(FileOptions.SequentialScan))
                        {
                            CRG _dcf = new CRG(_fs_local, _stream, AB, (ZALRELIN.Device.SyncCompletedHandler)null, 1048576);
                            _dcf.I();
                            return true;
                        }
                    }
                }
                else
                {
                    AB.CB = "读取媒体文件失败";
                    AB.SC = IHK.Failed;
                }
            }
            else
            {
                AB.CB = "媒体文件在设备中不存在";
                AB.SC = IHK.Failed;
            }

            AB.OC();

            return false;
        }

        public bool IC(out long I)
        {
            I = RandomNames.GenerateRandomLongId();

            return true;
        }

        private bool DeleteDeviceFile(string path)
        {
            bool b_rv = fileSystem.HB(path);
            return b_rv;
        }

        /// <summary>
        /// This builds a unique device path under the music folder: a random subfolder chosen from
        /// RandomNames.GetRandomFolderName(3) or RandomNames.GetRandomFolderName(49), then "F", a random name, and the source extension. Names are
        /// redrawn until no file exists there.
        /// </summary>
        private string CreateDeviceMediaPath(string sourceName)
        {
            string _media_dir_path = string.Empty;

            if (hasSmartDatabase)
            {
                _media_dir_path = Z_DB_Dir_Music + RandomNames.GetRandomFolderName(3);
            }
            else
            {
                _media_dir_path = Z_DB_Dir_Music + RandomNames.GetRandomFolderName(49);
            }

            if (!fileSystem.GB(_media_dir_path))
            {
                bool f_2 = fileSystem.EB(_media_dir_path);
            }

            string _file_name = RandomNames.GetRandomFileName();
            string _file_path = _media_dir_path + "F" + _file_name + Path.GetExtension(sourceName);

            // Draws new file names until fileSystem.IB is false for the candidate; the return line
            // rebuilds the same string from the last name drawn.
            while (fileSystem.IB(_file_path))
            {
                _file_name = RandomNames.GetRandomFileName();

                _file_path = _media_dir_path + "F" + _file_name + Path.GetExtension(sourceName);
            }

            return _media_dir_path + "F" + _file_name + Path.GetExtension(sourceName);
        }

        /// <summary>
        /// Wraps the stream in PLG for TagLib.File.Create; any failure, including a format TagLib
        /// does not support, is logged and gives null.
        /// </summary>
        private static TagLib.File ReadMetadata(string fileName, Stream stream)
        {
            PLG _meta_data_file = new PLG(fileName, stream);

            try
            {
                return TagLib.File.Create(_meta_data_file);
            }
            catch (Exception _err)
            {
                VPK.I("metadata err: " + _err.Message, UPK.Error);
                return null;
            }
        }

        /// <summary>
        /// Uses the first picture embedded in the tags. When there is none and mediaType is QMG.AB,
        /// it asks the media service for a 480 by 240 thumbnail, with 3.0 passed by ref. The stream
        /// is read from position 0 and set back to its earlier position in finally, so callers
        /// carry on where they were. Returns null when neither source gives an image.
        /// </summary>
        private Bitmap ExtractArtwork(TagLib.File metaFile, string fileName, Stream stream, QMG mediaType)
        {
            System.Drawing.Bitmap _bitmap = null;

            #region 尝试从meta中获取封面图片
            if (metaFile != null)
            {
                if (metaFile.Tag.Pictures.Length > 0)
                {
                    IPicture _pic = metaFile.Tag.Pictures[0];
                    byte[] _pic_data = _pic.Data.Data;
                    if (_pic_data != null && _pic_data.Length > 0)
                    {
                        using (MemoryStream _ms_img = new MemoryStream(_pic_data))
                        {
                            using (System.Drawing.Image _img = System.Drawing.Image.FromStream(_ms_img))
                            {
                                // new Bitmap(_img) copies the pixels, so the result stays usable
                                // after the image and its MemoryStream are disposed.
                                _bitmap = new System.Drawing.Bitmap(_img);
                            }
                        }
                    }
                }
            }
            #endregion

            IManagedBitmapData _img_thumb = null;
            IRemoteMediaInfo _media_svr = null;
            long _pos = stream.Position;

            try
            {
                stream.Position = 0;

                _media_svr = OTM.I();

                if (_bitmap == null && mediaType == QMG.AB)
                {
                    double _s_time = 3.0D;

                    _img_thumb = _media_svr.GetThumbnail(fileName, new MLK(stream, fileName, false), 480, 240, DecodeModel.ThreeFilter, ref _s_time);

                    using (System.Drawing.Image _img = ManagedBitmapData.I(_img_thumb))
                    {
                        _bitmap = new System.Drawing.Bitmap(_img);
                    }

                    BKK.I(_img_thumb);
                }
            }
            catch (Exception _e_1)
            {
                VPK.I(String.Format("failed to get thumb strip from stream, err：{0}", _e_1.StackTrace), UPK.Error);
            }
            finally
            {
                stream.Position = _pos;
                BKK.I(_media_svr);
            }

            return _bitmap;
        }

        /// <summary>
        /// Adds one media file to the device: checks sync support, gets the database and SD data
        /// ready, fills a new OLG from the source stream, checks free space, converts the path to
        /// device form, adds the track to the cache, playlists, artwork and database, writes the
        /// file if it is not already there, and queues a transfer. EB.OC() runs once, either
        /// directly on an early failure return or in finally when fireComplete is set by success or
        /// an exception.
        /// </summary>
        public bool OB(long I, string Z, string AB, string BB, IDataSource CB, PMG DB, JKG EB)
        {
            bool fireComplete = false;
            try
            {
                VPK.I("开始同步媒体文件: " + Z, UPK.Info);

                // 初始化同步环境
                if (!NLG.I(deviceInfo))
                {
                    string _txtErr = "package audio sync failed, desktop version is lowly than 5.5 blocked";
                    VPK.I(_txtErr, UPK.Error);

                    EB.CB = _txtErr;
                    // Callers see -36 in EB.RC for this refusal.
                    EB.RC = -36;
                    EB.SC = IHK.Failed;
                    EB.OC();
                    return false;
                }

                if (database == null)
                {
                    // First tries to obtain the database from the device and local paths; if that
                    // fails, the one returned by ULG.I(this, deviceInfo, deviceDbPath) is used.
                    if (!ULG.I(fileSystem, deviceDbPath, localDbPath, dbFormat, out database))
                    {
                        database = ULG.I(this, deviceInfo, deviceDbPath);
                    }
                }

                if (sdDatabase == null)
                {
                    // Parses the local SD copy when there is one; the result is ignored, so
                    // sdDatabase may stay null.
                    bool b_isOk = LoadSdDatabase(null);
                }

                // Z comes after the setup, so the track changes below and the commit in AB belong
                // to this batch.
                this.Z();

                if (CB == null)
                {
                    EB.SC = IHK.Failed;
                    EB.OC();
                    return false;
                }

                Bitmap _bitmap;

                OLG _media = new OLG();
                _media.TB = I;

                using (Stream _stream = CB.QF(System.IO.FileOptions.RandomAccess))
                {
                    // 同步数据
                    List<string> z_dir_list = new List<string>();

                    // NLG.I fills _media from the stream and the name AB and supplies the bitmap;
                    // the LB it sets must contain a directory separator, because the conversion
                    // below cuts at the first one.
                    if (!NLG.I(_media, AB, _stream, DB, deviceInfo.QB, z_dir_list, out _bitmap))
                    {
                        EB.SC = IHK.Failed;
                        EB.OC();
                        return false;
                    }

                    // An existing file BB under the device root is reused, using a
                    // case-insensitive Contains check. E.g. BB ending in \Music\F12\x.mp3 gives
                    // Location "F12F" + AB, the parent folder name plus "F" plus AB. _lb_old then
                    // names an existing file, so no copy is made.
                    if (!string.IsNullOrEmpty(BB) && fileSystem.IB(BB))
                    {
                        if (BB.ToLower().Contains(deviceInfo.QB.ToLower()))
                        {
                            _media.LB = BB;

                            string _path_temp = Path.GetDirectoryName(BB);
                            string _file_name_temp = Path.GetFileNameWithoutExtension(_path_temp);
                            _media.Location = _file_name_temp + "F" + AB;

                            z_dir_list.Add(_media.Location);
                        }
                    }

                    DriveInfo _sys_drive = new DriveInfo(Environment.SystemDirectory);
                    DriveInfo _usr_drive = new DriveInfo(deviceRoot);

                    // Keeps 1 MiB spare: with 10,000,000 bytes free and FK 9,000,000, 10,000,000 -
                    // 1,048,576 = 8,951,424 is not above FK, so the sync fails.
                    if (_usr_drive.AvailableFreeSpace - 1048576 <= _media.FK)
                    {
                        string txt_err_info = "device free space do not enough.";
                        VPK.I(txt_err_info, UPK.Verbose);
                        EB.SC = IHK.Failed;
                        EB.OC();
                        return false;
                    }

                    // _lb_old keeps the full path for the file write below, while LB becomes a
                    // device path taken from the first separator onward with '/' separators, e.g.
                    // E:\iPod_Control\Music\F12\a.mp3 becomes /iPod_Control/Music/F12/a.mp3. With
                    // no separator, Substring(-1) throws and the catch returns false.
                    string _lb_old = _media.LB;
                    int _dir_symbol_i = _media.LB.IndexOf(Path.DirectorySeparatorChar);
                    _media.LB = _media.LB.Substring(_dir_symbol_i);
                    _media.LB = _media.LB.Replace(Path.DirectorySeparatorChar, '/');

                    // The new track takes the next free index and is added only to tracks;
                    // audioTracks and videoTracks are filled by LoadTracks alone.
                    _media.bv = nextTrackIndex;
                    tracks.Add(_media);
                    nextTrackIndex++;

                    // Only media whose RM is PMG.EB or PMG.CB are passed to the playlist call with
                    // the cached playlists and deviceFamily.
                    if (_media.RM == PMG.EB || _media.RM == PMG.CB)
                    {
                        bool _add_playlist_f = ULG.I(database, playlists, _media, deviceFamily);
                    }

                    // 更新媒体文件资源信息
                    int _new_artwork = 0;
                    int _new_artwork_size = 0;

                    // Artwork is added only when the local SD file exists, a bitmap was found and
                    // more than one mount point is known; otherwise QHB and bw stay 0. The size is
                    // height times width minus one, e.g. 320 by 320 gives 102399.
                    if (fileSystem.IB(localSdPath) && _bitmap != null && mountPoints != null && mountPoints.Count > 1)
                    {
                        _new_artwork_size = _bitmap.Height * _bitmap.Width - 1;
                        _new_artwork = JNG.I(sdDatabase);
                        JNG.I(mountPoints.ToArray(), sdDatabase, _bitmap, _media.TB, _new_artwork, deviceArtworkPath);
                    }

                    _media.QHB = _new_artwork;
                    _media.bw = _new_artwork_size;

                    // The source is written only when no file exists at the full path yet; the
                    // stream is rewound first because NLG.I has already read from it.
                    if (!File.Exists(_lb_old))
                    {
                        //写入媒体文件
                        string _sub_dir = System.IO.Path.GetDirectoryName(_lb_old);
                        if (!fileSystem.GB(_sub_dir))
                        {
                            bool _fg = fileSystem.EB(_sub_dir);
                        }

                        _stream.Position = 0;
                        using (Stream _stream_local = fileSystem.Z(_lb_old, MMG.BB))
                        {
                            CRG _dcf = new CRG(_stream, _stream_local, new KKG(), (ZALRELIN.Device.SyncCompletedHandler)null, 1048576, false);
                            _dcf.I();
                            _stream_local.Close();
                        }
                    }

                    if (database != null)
                    {
                        // The database entry is written with the artwork id and size set above;
                        // then ULG.CB gets the new id and, for smart models, YLG.Z gets the track.
                        bool _write_media_f = ULG.I(database, _media, DB, _media.QHB, _media.bw, deviceFamily);

                        bool _add_master_f = ULG.CB(database, _media.TB);

                        if (hasSmartDatabase)
                        {
                            YLG.Z(smartDatabase, _media);
                        }
                    }

                    fireComplete = true;
                    // When this is the outermost bracket, AB in finally commits at once and also
                    // disposes the bitmap stored in this transfer.
                    return QueueTransfer(_media.TB, _media.TB.ToString(), _media.LB, CB, _bitmap, EB);
                }
            }
            catch (Exception e)
            {
                VPK.I(string.Format("failed to sync media to device. {0}", e.StackTrace), UPK.Error);
                fireComplete = true;

                return false;
            }
            finally
            {
                this.AB();

                if (EB != null && fireComplete)
                    EB.OC();
            }
        }

        /// <summary>
        /// Returns the same id; no mapping between ids is kept.
        /// </summary>
        public bool IC(long I, out long Z)
        {
            Z = I;

            return true;
        }

        /// <summary>
        /// Keeps playlists whose database record reads back with q == 0, AB == 0 and a DB other
        /// than 34 or 11; VTG.I is run on the shared record before each query.
        /// </summary>
        private UMG[] GetVisiblePlaylists()
        {
            List<LNG> _rPLs = new List<LNG>();

            SKG dblResult_temp = default(SKG);

            foreach (LNG _pl in playlists)
            {
                VTG.I(ref dblResult_temp);

                int _pl_r = ULG.I(_pl.I, database, out dblResult_temp);
                if (dblResult_temp.q == 0)
                {
                    // judge whether this playlist is belong to invisible or noncustom type
                    if (dblResult_temp.AB == 0 && dblResult_temp.DB != 34 && dblResult_temp.DB != 11)
                    {
                        _rPLs.Add(_pl);
                    }
                }
            }

            return _rPLs.ToArray();
        }

        /// <summary>
        /// Logs, then returns the filtered playlists as of the last LoadPlaylists, which
        /// ReloadDatabase and the end of each batch run.
        /// </summary>
        public UMG[] QB()
        {
            VPK.I("trying to make playlist array.", UPK.Error);

            return GetVisiblePlaylists();
        }

        /// <summary>
        /// Linear search of the cached playlists by id, including the ones GetVisiblePlaylists
        /// hides.
        /// </summary>
        public UMG RB(long I)
        {
            for (int i = 0; i < playlists.Count; i++)
            {
                if (I == playlists[i].I)
                {
                    return playlists[i];
                }
            }

            return null;
        }

        /// <summary>
        /// Same result as IC(long, PMG), including null when the database cannot be opened.
        /// </summary>
        public long[] SB(long I, PMG Z)
        {
            VPK.I("getting playlist media", UPK.Error);

            return this.IC(I, Z);
        }

        /// <summary>
        /// create new playlist
        /// </summary>
        public bool UB(string I, out UMG Z, JKG AB)
        {
            try
            {
                this.Z();

                // The new playlist's id is drawn from RandomNames.GenerateRandomLongId(), not taken from the database.
                long z_new_pl_id = RandomNames.GenerateRandomLongId();
                Z = new WMG(z_new_pl_id, I, string.Empty, System.DateTime.Now, System.DateTime.Now, false, false, false, null, null, TMG.I);

                UMG _new_pl = Z;

                if (database != null)
                {
                    bool _add_result = ULG.I(database, _new_pl);
                }

                return QueueOperation(AB);
            }
            catch (System.Exception _e)
            {
                VPK.I("failed to create new playlist in device. " + _e.Message, UPK.Error);
                Z = null;
            }
            finally
            {
                this.AB();
            }

            return false;
        }

        public bool WB(long I, JKG Z)
        {
            try
            {
                this.Z();

                if (database != null)
                {
                    bool _rm_f = ULG.Z(database, I);
                }

                return QueueOperation(Z);
            }
            catch (System.Exception e)
            {
                VPK.I("erro while removing playlist from device. " + e.Message, UPK.Error);
                return false;
            }
            finally
            {
                AB();
            }
        }

        /// <summary>
        /// Passes the id and Z to ULG.I on the open database, queues AB, and commits in the
        /// outermost AB.
        /// </summary>
        public bool XB(long I, string Z, JKG AB)
        {
            try
            {
                this.Z();

                if (database != null)
                {
                    bool _fr = ULG.I(database, I, Z);
                }

                return QueueOperation(AB);
            }
            catch (Exception _e)
            {
                VPK.I("erro while modifing playlist to device. " + _e.Message, UPK.Error);
                return false;
            }
            finally
            {
                this.AB();
            }
        }

        /// <summary>
        /// ULG.I(database, I, Z) runs only when ULG.DB(database, I) is false; either way the
        /// operation is still queued.
        /// </summary>
        public bool YB(long I, long Z, JKG AB)
        {
            try
            {
                this.Z();

                if (database != null)
                {
                    if (!ULG.DB(database, I))
                    {
                        bool _add_result_1 = ULG.I(database, I, Z);
                    }
                }

                return QueueOperation(AB);
            }
            catch (Exception _e)
            {
                VPK.I("failed to add track to playlist. " + _e.Message, UPK.Error);
                return false;
            }
            finally
            {
                this.AB();
            }
        }

        /// <summary>
        /// Passes both ids to ULG.Z on the open database and queues AB; a closed database changes
        /// nothing but still queues.
        /// </summary>
        public bool ZB(long I, long Z, JKG AB)
        {
            try
            {
                this.Z();

                if (database != null)
                {
                    bool _add_result_2 = ULG.Z(database, I, Z);
                }

                return QueueOperation(AB);
            }
            catch (Exception _e)
            {
                VPK.I("failed to docked track to playlist. " + _e.Message, UPK.Error);
                return false;
            }
            finally
            {
                this.AB();
            }
        }

        /// <summary>
        /// Maps each PMG flag to the raw values RM is compared with, and some flags add two values.
        /// E.g. PMG.AB | PMG.CB gives [1, 6, 4]; a type with none of these flags gives an empty
        /// array, so every filter that uses it matches nothing.
        /// </summary>
        private int[] GetTypeMasks(PMG type)
        {
            List<int> l = new List<int>();

            if ((type & PMG.AB) == PMG.AB)
            {
                l.Add(1);
            }
            if ((type & PMG.BB) == PMG.BB)
            {
                l.Add(2);
            }

            if ((type & PMG.CB) == PMG.CB)
            {
                l.Add(6);
                l.Add(4);
            }
            if ((type & PMG.EB) == PMG.EB)
            {
                l.Add(16);
                l.Add(2097154);
            }
            if ((type & PMG.DB) == PMG.DB)
            {
                l.Add(8);
            }

            if ((type & PMG.FB) == PMG.FB)
            {
                l.Add(32);
                l.Add(35);
            }
            if ((type & PMG.GB) == PMG.GB)
            {
                l.Add(64);
                l.Add(66);
            }

            return l.ToArray();
        }
        #endregion

        #region device info

        /// <summary>
        /// Chooses supported flags from substrings of the lowercased model name, checked in order:
        /// nano2g, nano3g or nano4g, then ipoda, ipodd or ipode, then ipodb or ipodc, else PMG.AB
        /// alone. Spaces are kept here, unlike in the constructor, so "nano 3g" falls to the
        /// default.
        /// </summary>
        public PMG EC()
        {
            string _lowername = modelName.ToLower();

            if (_lowername.Contains("nano3g") || _lowername.Contains("nano4g") || _lowername.Contains("nano2g"))
            {
                return (PMG.AB | PMG.CB | PMG.DB);
            }

            if (_lowername.Contains("ipoda") || _lowername.Contains("ipodd") || _lowername.Contains("ipode"))
            {
                return (PMG.AB | PMG.BB | PMG.CB | PMG.DB | PMG.EB | PMG.FB | PMG.GB);
            }

            if (_lowername.Contains("ipodc") || _lowername.Contains("ipodb"))
            {
                return (PMG.AB | PMG.BB | PMG.CB | PMG.DB | PMG.FB | PMG.GB);
            }

            return PMG.AB;
        }

        #endregion

        /// <summary>
        /// Unforced refresh: within the 5000 ms window it reports success without reloading.
        /// </summary>
        public bool I(JKG I)
        {
            return this.I(false, I);
        }

        /// <summary>
        /// First obtains a database from the device and local paths, setting RC -20 when that
        /// fails. Then, if fileSystem.IB holds for the local file, it passes the current handle to
        /// ULG.vz, drops it together with all cached lists, reopens from localDbPath and reloads
        /// tracks and playlists. Any failure in this second stage sets RC 1; the caller calls OC.
        /// </summary>
        private bool ReloadDatabase(JKG operation)
        {
            bool _ok = ULG.I(fileSystem, deviceDbPath, localDbPath, dbFormat, out database);
            if (!_ok)
            {
                if (operation != null)
                {
                    operation.SC = IHK.Failed;
                    operation.RC = -20;
                    operation.CB = MRG.I(15734);
                }

                return false;
            }

            _ok = false;
            if (fileSystem.IB(localDbPath))
            {
                if (database != null)
                {
                    ULG.vz(database);
                    database = null;
                    tracks.Clear();
                    audioTracks.Clear();
                    videoTracks.Clear();
                    playlists.Clear();
                }

                _ok = OpenDatabase(out database);
                if (_ok)
                {
                    LoadTracks();
                    LoadPlaylists();
                }
            }

            if (!_ok)
            {
                VPK.I(MRG.I(15785), UPK.Error);
                if (operation != null)
                {
                    operation.SC = IHK.Failed;
                    operation.RC = 1;
                    operation.CB = MRG.I(15854);
                }
            }

            return _ok;
        }

        /// <summary>
        /// Succeeds unless a smart model has a local smart file that YLG.I fails on; with no local
        /// file, smartDatabase keeps its earlier value.
        /// </summary>
        private bool LoadSmartDatabase(JKG operation)
        {
            if (fileSystem.IB(localSmartDbPath))
            {
                if (hasSmartDatabase)
                {
                    bool _loaded = YLG.I(localSmartDbPath, out smartDatabase);
                    if (!_loaded)
                    {
                        VPK.I(MRG.I(15909), UPK.Error);
                        if (operation != null)
                        {
                            operation.SC = IHK.Failed;
                            operation.RC = 1;
                            operation.CB = MRG.I(15974);
                        }

                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Parses localSdPath into a new sdDatabase unless deviceFamily is between 128 and 133
        /// inclusive, e.g. 130 skips and returns true. Files of 4 bytes or fewer are ignored.
        /// sdLoaded follows the parse result, with 0 meaning success; on success the bytes go to
        /// localTempSdPath through JNG.I, and mount points are loaded once.
        /// </summary>
        private bool LoadSdDatabase(JKG operation)
        {
            try
            {
                if (deviceFamily < 128 || deviceFamily > 133)
                {
                    if (fileSystem.IB(localSdPath))
                    {
                        VPK.I(MRG.I(16047), UPK.Error);
                        using (Stream _sd_stream = fileSystem.Z(localSdPath, MMG.Z))
                        {
                            if (_sd_stream.Length > 4)
                            {
                                byte[] _buffer = new byte[_sd_stream.Length];
                                int _read_n = _sd_stream.Read(_buffer, 0, (int)_sd_stream.Length);

                                if (sdDatabase != null)
                                {
                                    // The old object is released before it is replaced, so
                                    // repeated refreshes do not keep earlier COM objects alive.
                                    Marshal.ReleaseComObject(sdDatabase);
                                }

                                sdDatabase = LTG.I(MLG.I(Type.GetTypeFromHandle(WRG.I())));
                                int _parse_r = sdDatabase.AB(_buffer, _buffer.Length);
                                if (_parse_r == 0)
                                {
                                    sdLoaded = true;
                                    JNG.I(_buffer, localTempSdPath);
                                }
                                else
                                {
                                    sdLoaded = false;
                                }

                                if (!mountPointsLoaded && sdLoaded)
                                {
                                    mountPointsLoaded = LoadMountPoints();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception _e)
            {
                VPK.I(MRG.I(16112) + _e.Message, UPK.Error);
                if (operation != null)
                {
                    operation.SC = IHK.Failed;
                    operation.RC = 1;
                    operation.CB = MRG.I(16197);
                }

                return false;
            }

            return true;
        }

        public bool I(bool I, JKG Z)
        {
            try
            {
                VPK.I(MRG.I(16244), UPK.Error);

                if (Z != null && !KNG.I(Z, 30, 50))
                {
                    Z.SC = IHK.Failed;
                    Z.OC();
                    return false;
                }

                // Skipped when unforced and inside the window, while operations are pending (BB),
                // or during a copy; the tick still moves forward. E.g. after a reload at t, calls
                // at t+4000 and t+8000 ms both skip, because each is only 4000 ms after the
                // previous tick.
                if ((!I && Environment.TickCount - lastRefreshTick < Z_HID_CACHE_CHECK_INTERVAL_MS) || BB || !copyIdle)
                {
                    lastRefreshTick = Environment.TickCount;
                    if (Z != null)
                    {
                        Z.SC = IHK.Succeeded;
                        Z.OC();
                    }
                    return true;
                }

                if (Z != null && !KNG.I(Z, 60, 80))
                {
                    Z.SC = IHK.Failed;
                    Z.OC();
                    return false;
                }

                lastRefreshTick = Environment.TickCount;
                // The pull result is ignored; ReloadDatabase works from whatever is on disk
                // afterwards.
                bool _pulled = PullDatabaseFiles(true, false);

                if (!ReloadDatabase(Z))
                {
                    if (Z != null)
                        Z.OC();
                    return false;
                }

                if (!LoadSmartDatabase(Z))
                {
                    if (Z != null)
                        Z.OC();
                    return false;
                }

                if (!LoadSdDatabase(Z))
                {
                    if (Z != null)
                        Z.OC();
                    return false;
                }
            }
            catch (Exception _e)
            {
                VPK.I(MRG.I(16271) + _e, UPK.Error);
                if (Z != null)
                {
                    Z.SC = IHK.Failed;
                    Z.CB = MRG.I(16302);
                    Z.OC();
                }

                return false;
            }

            lastRefreshTick = Environment.TickCount;
            if (Z != null)
            {
                Z.SC = IHK.Succeeded;
                Z.OC();
            }

            return true;
        }

        /// <summary>
        /// True for a null or empty path and when the length cannot be read, which includes a
        /// missing file; false only for an existing file of zero length.
        /// </summary>
        private bool IsNonEmptyFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }

            bool _rv = false;
            try
            {
                _rv = new FileInfo(path).Length > 0;
            }
            catch (Exception)
            {
                _rv = true;
            }

            return _rv;
        }

        /// <summary>
        /// Opens a change batch, and only the outermost call logs. Each Z needs one matching AB,
        /// which the change methods here call in finally.
        /// </summary>
        public void Z()
        {
            updateDepth++;
            if (updateDepth == 1)
            {
                VPK.I(MRG.I(16329), UPK.Debug);
            }
        }

        private bool CanCommit()
        {
            return true;
        }

        /// <summary>
        /// Empties and refills one playlist in the database, or creates it first when
        /// ULG.I(database, id) is false.
        /// </summary>
        private void RebuildPlaylist(LNG playlist)
        {
            long _pl_id = playlist.I;
            bool _ready = false;
            long[] _member_ids = new long[0];

            if (ULG.I(database, _pl_id))
            {
                int _item_n;
                // Members are read before the removal loop, because the default case adds exactly
                // these ids back.
                _member_ids = SB(_pl_id, PMG.Z);
                if (database.SB(_pl_id, out _item_n) == 0)
                {
                    // Entries are taken from the end, so removing one does not shift the indices
                    // still to be visited.
                    for (int i = _item_n - 1; i >= 0; i--)
                    {
                        long _track_id;
                        if (database.TB(_pl_id, i, out _track_id) == 0)
                        {
                            int _rm_r = database.XB(_pl_id, _track_id);
                        }
                    }
                }

                _ready = true;
            }
            else
            {
                // database.UB gets the cached fields, with its flag 1 only for TMG.FB; a 0 result
                // counts as ready.
                _ready = database.UB(_pl_id, 0, 0, 24, playlist.HB != TMG.FB ? 0 : 1, 0, 0L, 0, (int)playlist.HB, 0, (int)YNK.EB(playlist.BB), playlist.Z) == 0;
            }

            if (_ready)
            {
                // TMG.FB refills with every cached PMG.CB track, TMG.HB with every PMG.EB track,
                // and other types with the members captured earlier, which are none when the
                // record was just created.
                switch (playlist.HB)
                {
                    case TMG.FB:
                        foreach (SMG _media in HB(PMG.CB))
                        {
                            bool _added = ULG.I(database, _pl_id, _media.TB);
                        }
                        break;
                    case TMG.HB:
                        foreach (SMG _media in HB(PMG.EB))
                        {
                            bool _added = ULG.I(database, _pl_id, _media.TB);
                        }
                        break;
                    default:
                        foreach (long _track_id in _member_ids)
                        {
                            ULG.I(database, _pl_id, _track_id);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Closes a batch. At depth zero, in order: save the smart database for smart models,
        /// reload playlists and rebuild the ones with EB set or of type TMG.HB or TMG.FB, pass
        /// sdDatabase and a stream on localSdPath to JNG.I and sync the SD file, then save the main
        /// database and, unless deferred, push all database files. Errors are logged, and the
        /// queues are cleared in every case.
        /// </summary>
        public void AB()
        {
            VPK.I(MRG.I(16382), UPK.Verbose);

            // A stray AB with depth already at zero only logs.
            if (updateDepth > 0)
            {
                updateDepth--;
                if (updateDepth == 0)
                {
                    VPK.I(MRG.I(16405), UPK.Verbose);

                    try
                    {
                        if (hasSmartDatabase)
                        {
                            // For smart models sdLoaded stays false after this, so LB refuses
                            // artwork reads until LoadSdDatabase sets it again.
                            sdLoaded = false;
                            if (smartDatabase != null)
                            {
                                using (Stream _smart_stream = fileSystem.Z(localSmartDbPath, MMG.BB))
                                {
                                    bool _saved = YLG.I(smartDatabase, _smart_stream);
                                }
                            }
                        }

                        if (database != null)
                        {
                            LoadPlaylists();

                            foreach (LNG _pl in playlists.ToArray())
                            {
                                if (_pl.EB || _pl.HB == TMG.HB || _pl.HB == TMG.FB)
                                {
                                    RebuildPlaylist(_pl);
                                }
                            }

                            bool _rebuild_sd = false;
                            using (Stream _sd_stream = fileSystem.Z(localSdPath, MMG.BB))
                            {
                                if (!JNG.I(sdDatabase, _sd_stream))
                                {
                                    _rebuild_sd = true;
                                }
                            }

                            // If the first JNG.I reports failure, the other JNG.I is tried and, if
                            // it succeeds, the device SD file is copied over the local one;
                            // otherwise the local file is pushed to the device.
                            if (_rebuild_sd)
                            {
                                if (JNG.I(sdDatabase, deviceArtworkPath, fileSystem, deviceInfo.XB))
                                {
                                    File.Copy(deviceSdPath, localSdPath, true);
                                }
                            }
                            else
                            {
                                File.Copy(localSdPath, deviceSdPath, true);
                            }

                            bool _committed = true;
                            if (SaveDatabase(database))
                            {
                                // While deferred, the push waits for CC.
                                if (!deferCommit)
                                {
                                    _committed = CommitDatabase();
                                }

                                VPK.I(MRG.I(16434), UPK.Info);
                            }
                        }
                    }
                    catch (Exception _e)
                    {
                        VPK.I(MRG.I(16495) + _e.Message, UPK.Error);
                    }
                    finally
                    {
                        // Runs even after a failure, so BB turns false and transfer bitmaps are
                        // released whether or not the commit worked.
                        pendingOperations.Clear();

                        foreach (TNG _transfer in pendingTransfers)
                        {
                            if (_transfer.Artwork != null)
                            {
                                _transfer.Artwork.Dispose();
                            }
                        }

                        pendingTransfers.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Forced refresh with no operation to report to.
        /// </summary>
        public void CB()
        {
            bool _refreshed = I(true, null);
        }

        public void DB()
        {
        }

        /// <summary>
        /// Begins deferral: later saves change only localDbPath, and AB skips the push until CC.
        /// </summary>
        public bool AC()
        {
            deferCommit = true;
            return true;
        }

        /// <summary>
        /// Ends deferral and pushes every database file at once, returning the push result.
        /// </summary>
        public bool CC()
        {
            deferCommit = false;
            return CommitDatabase();
        }

        /// <summary>
        /// Writes db into localDbPath with the model name and an id, DeviceId when idMode is 1 and
        /// deviceSerial otherwise; for idMode 1 the file is then passed with DeviceId to ULG.vt.
        /// Unless deferred, the main file is copied to the device at once, and the push in AB
        /// copies it again. Returns false only on an exception.
        /// </summary>
        private bool SaveDatabase(JLG db)
        {
            try
            {
                using (Stream _db_stream = fileSystem.Z(localDbPath, MMG.BB))
                {
                    string _device_id;
                    if (idMode == 1)
                    {
                        _device_id = DeviceId;
                    }
                    else
                    {
                        _device_id = deviceSerial;
                    }

                    ULG.I(db, modelName, _device_id, _db_stream);
                    _db_stream.Close();
                }

                if (idMode == 1)
                {
                    ULG.vt(localDbPath, DeviceId);
                }

                if (!deferCommit)
                {
                    bool _copied = CopyFile(localDbPath, deviceDbPath);
                }

                return true;
            }
            catch (Exception _e)
            {
                VPK.I(MRG.I(1384) + _e.Message, UPK.Error);
                return false;
            }
        }

        /// <summary>
        /// Returns the result of PushDatabaseFiles, or false on an exception.
        /// </summary>
        private bool CommitDatabase()
        {
            bool _rv = true;
            try
            {
                _rv = PushDatabaseFiles();
            }
            catch (Exception _e)
            {
                VPK.I(MRG.I(16560) + _e.Message, UPK.Error);
                _rv = false;
            }

            return _rv;
        }

        /// <summary>
        /// True while operations or transfers wait for the end of the batch; unforced refreshes are
        /// skipped meanwhile.
        /// </summary>
        public bool BB
        {
            get { return pendingOperations.Count > 0 || pendingTransfers.Count > 0; }
        }

        public void Dispose()
        {
            HC(true);
        }

        protected virtual void HC(bool I)
        {
            if (database != null)
            {
                database = null;
            }

            if (smartDatabase != null)
            {
                smartDatabase = null;
            }

            if (tracks != null)
            {
                tracks.Clear();
                tracks = null;
            }

            if (playlists != null)
            {
                playlists.Clear();
                playlists = null;
            }

            audioTracks.Clear();
            videoTracks.Clear();
        }

        /// <summary>
        /// Fresh random id; the type argument is not used.
        /// </summary>
        public bool NB(out long I, PMG Z)
        {
            I = RandomNames.GenerateRandomLongId();
            return true;
        }

        /// <summary>
        /// Returns the id unchanged; the type is not used.
        /// </summary>
        public bool PB(long I, PMG Z, out long AB)
        {
            AB = I;
            return true;
        }

        /// <summary>
        /// Fresh random id, usable as the id for the UB overload that takes one.
        /// </summary>
        public bool TB(out long I)
        {
            I = RandomNames.GenerateRandomLongId();
            return true;
        }

        /// <summary>
        /// Same as the other UB except the id comes from the caller; AB is null when an exception
        /// occurs, and false is returned.
        /// </summary>
        public bool UB(long I, string Z, out UMG AB, JKG BB)
        {
            try
            {
                this.Z();

                // The id passed in, as returned by TB, becomes the playlist's id.
                AB = new WMG(I, Z, string.Empty, System.DateTime.Now, System.DateTime.Now, false, false, false, null, null, TMG.I);

                UMG _new_pl = AB;

                if (database != null)
                {
                    ULG.I(database, _new_pl);
                }

                return QueueOperation(BB);
            }
            catch (Exception _e)
            {
                VPK.I("failed to create new playlist in device. " + _e.Message, UPK.Error);
                AB = null;
                return false;
            }
            finally
            {
                this.AB();
            }
        }

        /// <summary>
        /// Returns the id unchanged.
        /// </summary>
        public bool VB(long I, out long Z)
        {
            Z = I;
            return true;
        }

        /// <summary>
        /// Returns false for an empty cache, or when the id matches a track whose RM is not PMG.CB.
        /// A PMG.CB match sets artworkId to its QHB, and an id with no match returns true with
        /// artworkId 0.
        /// </summary>
        private bool TryGetArtworkId(long trackId, out long artworkId)
        {
            artworkId = 0;

            int _item_n = tracks.Count;
            if (_item_n <= 0)
            {
                return false;
            }

            for (int i = 0; i < _item_n; i++)
            {
                if (tracks[i].TB == trackId)
                {
                    if (tracks[i].RM == PMG.CB)
                    {
                        artworkId = tracks[i].QHB;
                        break;
                    }

                    return false;
                }
            }

            return true;
        }

        public bool LB(long I, IDataTarget Z, int AB, int BB, JKG CB)
        {
            if (!fileSystem.IB(deviceSdPath))
            {
                CB.SC = IHK.Failed;
                CB.CB = MRG.I(16665);
                VPK.I(CB.CB, UPK.Error);
                CB.OC();
                return false;
            }

            if (sdDatabase == null || !sdLoaded || !copyIdle)
            {
                CB.SC = IHK.Failed;
                CB.CB = MRG.I(16706);
                VPK.I(CB.CB, UPK.Error);
                CB.OC();
                return false;
            }

            int _artwork_n = 0;
            ING[] _artworks = JNG.I(320, sdDatabase, I, 0, deviceArtworkPath, out _artwork_n);
            if (_artworks == null || _artworks.Length == 0)
            {
                CB.SC = IHK.Failed;
                CB.CB = MRG.I(16737);
                CB.OC();
                return false;
            }

            bool _copied = false;
            ING _artwork = JNG.I(BB, AB, _artworks);
            if (_artwork == null)
            {
                CB.SC = IHK.Failed;
                CB.CB = MRG.I(16737);
                CB.OC();
                return false;
            }

            if (fileSystem.IB(_artwork.ArtworkFilePath))
            {
                // Up to three attempts with 200 ms pauses, e.g. fail, fail, success waits 400 ms
                // in all; each attempt reopens both streams from the start.
                for (int i = 0; i < 3; i++)
                {
                    using (Stream _source = fileSystem.Z(_artwork.ArtworkFilePath, MMG.Z))
                    {
                        using (Stream _target = Z.FF(FileOptions.SequentialScan))
                        {
                            _copied = JNG.I(_artwork, _source, _target, CB);
                        }
                    }

                    if (_copied)
                    {
                        break;
                    }

                    Thread.Sleep(200);
                }

                CB.SC = _copied ? IHK.Succeeded : IHK.Failed;
                CB.OC();
                return _copied;
            }

            CB.SC = IHK.Failed;
            CB.CB = MRG.I(16665);
            CB.OC();
            return _copied;
        }

        public JLG Database
        {
            get { return this.database; }
        }

        /// <summary>
        /// device identifier
        /// </summary>
        public string DeviceId
        {
            // Lowercased go value from the device info; SaveDatabase uses it as the id when idMode
            // is 1.
            get { return this.deviceInfo.go.ToLower(); }
        }

        /// <summary>
        /// device type
        /// </summary>
        public AHK GC
        {
            // The constant AHK.Wifi for every device handled here.
            get { return AHK.Wifi; }
        }

        #region helper
        /// <summary>
        /// Queued-operation record holding the JKG to report to; TNG extends it with transfer data.
        /// </summary>
        public class RNG
        {
            private JKG operation;

            public RNG(JKG I)
            {
                this.operation = I;
            }

            public JKG I
            {
                get { return this.operation; }
            }
        }

        /// <summary>
        /// Pairs an index with a sort name; TB reads and writes the index.
        /// </summary>
        public class SNG : NNG
        {
            private int index;
            private string sortName;

            public SNG() {}

            public SNG(int I, string Z)
            {
                this.index = I;
                this.sortName = Z;
            }

            public int TB
            {
                set { this.index = value; }
                get { return this.index; }
            }

            public string SortName
            {
                get { return this.sortName; }
                set { this.sortName = value; }
            }
        }

        /// <summary>
        /// Queued transfer holding the media id, its key string, the device-form path, the source
        /// and the artwork bitmap, with the JKG kept in the base. AB disposes Artwork when the
        /// batch ends, so the bitmap is not usable after that.
        /// </summary>
        public class TNG : RNG
        {
            private long mediaId;
            private string mediaKey;
            private IDataSource source;
            public NKG ki;
            private string devicePath;
            private System.Drawing.Bitmap artwork;

            private bool handled;

            public TNG(long I, string Z, string AB, IDataSource BB, Bitmap CB, JKG DB) : base(DB)
            {
                this.mediaId = I;
                this.mediaKey = Z;
                this.source = BB;
                this.devicePath = AB;
                this.artwork = CB;
            }

            public long MediaId
            {
                get { return this.mediaId; }
            }

            public string MediaKey
            {
                get { return this.mediaKey; }
            }

            public string Z
            {
                get { return this.devicePath; }
            }

            public IDataSource Source
            {
                get { return this.source; }
            }

            public System.Drawing.Bitmap Artwork
            {
                get { return this.artwork; }
            }

            public bool Handled
            {
                get { return handled; }
                set { handled = value; }
            }
        }

        /// <summary>
        /// Wraps a JKG, forwarding every member to it, and adds the GC event.
        /// </summary>
        public class UNG : JKG, IKG
        {
            private JKG inner;

            public UNG(JKG I)
            {
                this.inner = I;
            }

            /// <summary>
            /// The wrapped object is notified before any GC handler runs.
            /// </summary>
            public void OC()
            {
                inner.OC();

                TC(EventArgs.Empty);
            }

            public bool PC
            {
                get { return inner.PC; }
            }

            public object QC
            {
                get { return inner.QC; }
            }

            public string CB
            {
                get { return inner.CB; }
                set { inner.CB = value; }
            }

            public int RC
            {
                get { return inner.RC; }
                set { inner.RC = value; }
            }

            public IHK SC
            {
                get { return inner.SC; }
                set { inner.SC = value; }
            }

            public void JC(int I)
            {
                this.inner.JC(I);
            }

            public int NC
            {
                get { return inner.NC; }
            }

            protected virtual void TC(EventArgs I)
            {
                // Copying the delegate first means a handler removed on another thread between the
                // null check and the call cannot cause a null invocation.
                EventHandler temp = GC;
                if (temp != null)
                {
                    temp(this, I);
                }
            }

            public event EventHandler GC;
        }
        #endregion
    }
}
