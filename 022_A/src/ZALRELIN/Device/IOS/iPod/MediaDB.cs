/*
 * Keeps a local working copy of the device's track database in a per-device temp folder, along
 * with the artwork database and, for "shuffle" products, the iTunesSD file. It parses that copy
 * into in-memory media and playlist lists and writes changes back to the device. The constructor
 * copies the device database into the temp folder, and Refresh copies artwork again, re-parses the
 * temp database and rebuilds the caches. Most editing methods wrap their work between SuspendSync
 * and PerformSync, which share a nesting counter. Only the outermost PerformSync writes the
 * database, repairs smart, podcast and iTunesU playlists, writes artwork and copies the temp files
 * to the device.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Drawing;
using Syromex.COM;
using Syromex.Multimedia;
using AbstractMetaFile = TagLib.File;
using ZALRELIN.Common;
using ZALRELIN.Device.IOS.COM;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.iPod
{
    /// <summary>
    /// GetAllMedias fills m_listMedia, musicList and videoList together. Later uploads and
    /// deletions update only m_listMedia, so GetMedias(MediaDBType) reflects the split lists as
    /// they were at the last full read.
    /// </summary>
    internal class MediaDB : IMediaDB, IBatchDB, IDisposable
    {
        /// <summary>
        /// UPLOAD_DIR uses forward slashes and is passed straight to fileSystem by
        /// GenerateUniFilePath. The other constants use backslashes and are joined to the device or
        /// temp root with Path.Combine.
        /// </summary>
        private const string UPLOAD_DIR = @"/iPod_Control/Music/";
        private const string ITUNESDB_PATH = @"iPod_Control\iTunes\iTunesDB";
        private const string ITUNESCDB_PATH = @"iPod_Control\iTunes\iTunesCDB";
        private const string ITUNESSD_PATH = @"iPod_Control\iTunes\iTunesSD";
        private const string ITUNESDB_NAME = @"iTunesDB";
        private const string ARTWORK_DIR = @"iPod_Control\Artwork\";
        private const string ARTWORK_FULLPATH = @"iPod_Control\Artwork\ArtworkDB";

        /// <summary>
        /// Milliseconds, compared in Refresh against the difference of two Environment.TickCount
        /// readings. A refresh that is not forced and comes within 5000 ms of the previous one is
        /// skipped.
        /// </summary>
        private const int REFRESH_FADE_TIME = 5000;

        private IFileSystem fileSystem;

        private iTunesCDB itunesDB;
        private iTunesSD itunesSD;
        private string productType;
        private string uniqueDeviceID;
        /// <summary>
        /// Set to 1 when m_strDeviTunesDB points at iTunesCDB (nano5/6/7 products) and 0 otherwise.
        /// It is passed to every parse call so the helper reads the matching format.
        /// </summary>
        private int nitunesCDB;

        /// <summary>
        /// Environment.TickCount value recorded by Refresh, including when a refresh is skipped, so
        /// repeated skipped calls keep pushing the throttle window forward.
        /// </summary>
        private int lastRefreshTime = 0;

        /// <summary>
        /// Fields named m_str...Path hold local temp copies and m_strDev... fields hold locations
        /// on the device. Work is done on the temp copy and copied to the device afterwards.
        /// </summary>
        private string m_striTunesDBPath;
        private string m_striTunesSDPath;
        private string m_strDevArtworkDBFullPath;
        private string m_strDevArtworkDBRootPath;

        private string m_strArtworkDBRootPath;
        private string m_strArtworkXmlPath;
        private string m_strArtworkDBPath;
        private string m_strDBXmlPath;

        private string m_strDeviTunesDB;
        private string m_strDeviTunesSD;
        private string m_stripodRootpath;

        private iPodDevice device;
        private IArtWork artWork;

        /// <summary>
        /// File names of the artwork image files, each ending in ".ithmb", filled once by
        /// GetArtworkIthmbs and passed to the artwork helper when items are added or deleted.
        /// </summary>
        private List<string> ArtworkIthmbs;

        /// <summary>
        /// bIthmbsOK latches to true after the image file list is read once. bArtworkDBOK gates the
        /// artwork copy in CopyTmpFileToDev and ReadArtwork. IsRepair holds device writes back
        /// between BeginRepair and EndRepair.
        /// </summary>
        private bool bIthmbsOK = false;
        private bool bArtworkDBOK = true;
        private bool IsRepair;

        string m_strDBXmlContext;

        /// <summary>
        /// m_nTrackCount is overwritten on each full read. m_nTotalMediaSize only has file sizes
        /// added to it in GetAllMedias.
        /// </summary>
        int m_nTrackCount = 0;
        long m_nTotalMediaSize = 0;

        /// <summary>
        /// Nesting depth of SuspendSync calls. PerformSync does its device write only when this
        /// drops back to 0.
        /// </summary>
        int syncLevel = 0;

        List<iPodMedia> m_listMedia;
        List<iPodPlayListInfo> m_listPlaylist;

        /// <summary>
        /// operations collects "delete_track" dictionaries from Clear. normalOperations and
        /// uploadOperations make HasOperation true and are emptied by the outermost PerformSync.
        /// </summary>
        NSArray operations;
        List<Operation> normalOperations = new List<Operation>();
        List<UploadOperation> uploadOperations = new List<UploadOperation>();
        bool bWriteiTunesSD = false;
        /// <summary>
        /// When Hashtype is 1, CreateNewiTunesDB uses FirewireID instead of the UDID as the key and
        /// also applies CreateHash58iTunesDB to the written file.
        /// </summary>
        int Hashtype = 0;
        private int FamilyID = 0;
        /// <summary>
        /// One past the highest addorder handed out. GetAllMedias resets it to the track count, and
        /// each upload takes the current value and increments it.
        /// </summary>
        int MaxAddOrder = 0;

        private List<iPodMedia> videoList = new List<iPodMedia>(); 
        private List<iPodMedia> musicList = new List<iPodMedia>();

        /// <summary>
        /// Works out every temp and device path, clears stale temp files, and copies the device
        /// database into the temp folder. It does not parse anything, so itunesDB stays null until
        /// Refresh, ParseCDB or UploadMedia loads it.
        /// </summary>
        public MediaDB(iPodDevice device)
        {
            Loger.WriteLine("IPOD-> MediaDB MediaDB in", LogLevel.MethodValue);
            this.operations = new NSArray();
            this.fileSystem = device.FileSystem;
            this.device = device;
            this.m_stripodRootpath = device.DevicePath;
            FamilyID = device.FamilyId;
            uniqueDeviceID = device.UDID;
            productType = device.ProductType;
            bWriteiTunesSD = false;
            Hashtype = device.m_nHashType;
            ArtworkIthmbs = null;
            // The temp folder is LocalTempPath\UDID\Media, so two devices never share working
            // files.
            string strTempPath = PathUtils.Combine(iPodConfig.LocalTempPath, this.device.UDID, "Media");
            if (!Directory.Exists(strTempPath))
            {
                try
                {
                    Directory.CreateDirectory(strTempPath);
                }
                catch (Exception e1)
                {
                    Loger.WriteLine("CreateDirectory failed: " + strTempPath, e1);
                    try
                    {
                        // If the folder cannot be created, a sibling folder with "_tmp" appended
                        // is tried. A second failure is only logged, and later file operations on
                        // that folder will then fail on their own.
                        strTempPath = strTempPath + "_tmp";
                        Directory.CreateDirectory(strTempPath);
                    }
                    catch (Exception e2)
                    {
                        Loger.WriteLine("iPod CreateDirectory seconde failed: " + strTempPath, e2);
                    }
                }
            }

            nitunesCDB = 0;
            // Spaces are removed before matching, so a product string such as "Nano 6" becomes
            // "nano6" and selects the iTunesCDB file.
            string productLower = productType.Trim().ToLower().Replace(" ", string.Empty);
            if (productLower.Contains("nano6") || productLower.Contains("nano5")||productLower.Contains("nano7"))
            {
                this.m_strDeviTunesDB = Path.Combine(device.DevicePath, ITUNESCDB_PATH);
                nitunesCDB = 1;
            }
            else
            {
                this.m_strDeviTunesDB = Path.Combine(device.DevicePath, ITUNESDB_PATH);
                nitunesCDB = 0;
            }

            this.m_strDeviTunesSD = Path.Combine(device.DevicePath, ITUNESSD_PATH);
            // This check lowercases without removing spaces, unlike the nano check above. A fresh
            // iTunesSD is created on the device if a "shuffle" product has none.
            if (productType.ToLower().Contains("shuffle") && !File.Exists(m_strDeviTunesSD))
            {
                iTunesCDBHelper.CreateNewiTunesSD(m_strDeviTunesSD, productType);
            }

            this.m_striTunesSDPath = Path.Combine(strTempPath, "iTunesSD_tmp");
            // A leftover temp iTunesSD is deleted so that BeginSDReady only parses a file copied
            // during this session. Deletion errors are ignored.
            try
            {
                if (File.Exists(m_striTunesSDPath))
                {
                    File.Delete(m_striTunesSDPath);
                }
            }
            catch (Exception)
            { }

            this.m_strDevArtworkDBFullPath = Path.Combine(device.DevicePath, ARTWORK_FULLPATH);//"/iPod_Control/Artwork/ArtworkDB";
            this.m_strDevArtworkDBRootPath = Path.Combine(device.DevicePath, ARTWORK_DIR);//"/iPod_Control/Artwork/";
            this.m_strArtworkDBRootPath = Path.Combine(strTempPath, ARTWORK_DIR);
            // The temp artwork folder is emptied by deleting and recreating it, so no image files
            // from an earlier session remain.
            try
            {
                if (Directory.Exists(m_strArtworkDBRootPath))
                {
                    Directory.Delete(m_strArtworkDBRootPath, true);
                }
                Directory.CreateDirectory(m_strArtworkDBRootPath);
            }
            catch (Exception)
            { }
            
            this.m_strDBXmlPath = Path.Combine(strTempPath, "iTunesDB_download.xml");
            this.m_strArtworkXmlPath = Path.Combine(strTempPath, "ArtworkDB_download.xml");
            this.m_strArtworkDBPath = Path.Combine(strTempPath, "ArtworkDB_tmp");
            // Stale temp artwork and database files are removed so that the FileExists checks in
            // BeginArtworkRead, UploadMedia and ChangeiTunesDBToXMLFile see only files copied in
            // this session.
            if (File.Exists(m_strArtworkDBPath))
            {
                File.Delete(m_strArtworkDBPath);
            }

            this.m_striTunesDBPath = Path.Combine(strTempPath, "iTunesDB_tmp");
            if (File.Exists(m_striTunesDBPath))
            {
                File.Delete(m_striTunesDBPath);
            }

            // Only "shuffle" products keep an iTunesSD file in step with the database. This flag
            // also stops the artwork database copy in CopyTmpFileToDev.
            string productTypeLower = productType.ToLower();
            if (productTypeLower.Contains("shuffle"))
            {
                bWriteiTunesSD = true;
            }

            m_listMedia = new List<iPodMedia>();
            m_listPlaylist = new List<iPodPlayListInfo>();
            ArtworkIthmbs = new List<string>();

            // Marks the temp copy as readable. CopyDevMangeerFileToTmp clears this flag while it
            // copies, and Refresh and ReadArtwork refuse to work while it is false.
            bReadTmpFile = true;

            m_strDBXmlContext = string.Empty;
           // If the device has no database file, CopyFromFileToNewPath copies nothing and still
           // returns true, so the temp database is simply absent.
           CopyFromFileToNewPath(m_strDeviTunesDB, m_striTunesDBPath);
        }

        /// <summary>
        /// Pushes the temp copies to the device. The database is always copied. The iTunesSD file
        /// is copied only for shuffle products, and the artwork database only when bArtworkDBOK is
        /// set and the product is not a shuffle. ret is reassigned by each copy that runs.
        /// </summary>
        private bool CopyTmpFileToDev()
        {
            bool ret = false;
            try
            {
                ret = CopyFromFileToNewPath(m_striTunesDBPath, m_strDeviTunesDB);
                if (bWriteiTunesSD)
                {
                    ret = CopyFromFileToNewPath(m_striTunesSDPath, m_strDeviTunesSD);
                }

                if (bArtworkDBOK && !bWriteiTunesSD)
                {
                    // The target folder on the device is created before the artwork file is copied
                    // into it, so that the copy has a folder to land in.
                    if (fileSystem.DirectoryExists(m_strArtworkDBRootPath))
                    {
                        if (!fileSystem.DirectoryExists(m_strDevArtworkDBRootPath))
                        {
                            fileSystem.CreateDirectory(m_strDevArtworkDBRootPath);
                        }
                    }
                    ret = CopyFromFileToNewPath(m_strArtworkDBPath, m_strDevArtworkDBFullPath);
                }

            }
            catch (Exception)
            {
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Asks the artwork helper for the image file names in the parsed artwork database and
        /// stores them in ArtworkIthmbs. Returns false, leaving the list unchanged, when no artwork
        /// object is loaded or the helper reports no names.
        /// </summary>
        bool GetArtworkIthmbs()
        {
            if (artWork == null)
            {
                return false;
            }
            string[] ithmbs;
            ArtworkHelper.GetCorrelationIDCount(artWork, out ithmbs);
            if (ithmbs !=null && ithmbs.Length >0)
            {
                ArtworkIthmbs.Clear();
                ArtworkIthmbs.AddRange(ithmbs);
                for (int i = 0; i < ArtworkIthmbs.Count; i++)
                {
                    // Names without ".ithmb" get "_1.ithmb" appended, so "abc" becomes
                    // "abc_1.ithmb". Names already containing ".ithmb" are kept as they are.
                    ArtworkIthmbs[i] = !ArtworkIthmbs[i].Contains(".ithmb")? ArtworkIthmbs[i] + "_1.ithmb" : ArtworkIthmbs[i];
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when filename starts with any non-empty entry of ithmbs, so "abc_1.ithmb"
        /// matches the entry "abc". An empty filename or an empty array gives false.
        /// </summary>
        bool ArtworkFileExsite(string filename, string[] ithmbs)
        {
            if (string.IsNullOrEmpty(filename))
            {
                return false;
            }
            if (ithmbs.Length <= 0)
            {
                return false;
            }
            bool bExsit = false;
            foreach (string item in ithmbs)
            {
                if (string.IsNullOrEmpty(item))
                {
                    continue;
                }
                if (filename.StartsWith(item))
                {
                    bExsit = true;
                    break;
                }
            }
            return bExsit;
        }

        bool CopyDevArtworkFilesToTmp()
        {
            bool ret = CopyFromFileToNewPath(m_strDevArtworkDBFullPath, m_strArtworkDBPath);
            return ret;
        }
        bool bReadTmpFile;
        /// <summary>
        /// Copies device files into the temp folder: the database when bcopycdb is true, the
        /// artwork database when bArtwork is true, and the iTunesSD file for shuffle products. A
        /// file that is missing on the device, or not requested, counts as success. The result is
        /// true only if every attempted copy succeeded and no exception was thrown. bReadTmpFile is
        /// false for the duration so concurrent readers back off.
        /// </summary>
        bool CopyDevMangeerFileToTmp(bool bArtwork = false,bool bcopycdb = true)
        {
            bool bRet1 = true;
            bool bRet2 = true;
            bool bRet3 = true;
            bool bRet4 = true;
            bool bRet = false;
            bReadTmpFile = false;
            try
            {
                //Copy iTunesdb to temp 
                if (fileSystem.FileExists(m_strDeviTunesDB))
                {
                    if (bcopycdb)
                    {
                        bRet1 = CopyFromFileToNewPath(m_strDeviTunesDB, m_striTunesDBPath);
                    }
                }

                //Copy Artworkdb to temp
                if (fileSystem.FileExists(m_strDevArtworkDBFullPath))
                {
                    if (bArtwork)
                    {
                        bRet2 = CopyDevArtworkFilesToTmp();
                    }
                }

                //Copy itunettsd to temp
                if (bWriteiTunesSD)
                {
                    if (fileSystem.FileExists(m_strDeviTunesSD))
                    {
                        bRet3 = CopyFromFileToNewPath(m_strDeviTunesSD, m_striTunesSDPath);
                    }
                }

                if (bRet1 && bRet2 && bRet3 && bRet4)
                {
                    bRet = true;
                }
            }
            catch (Exception e)
            {
                Loger.WriteLine("CopyDevMangeerFileToTmp error is: " + e.Message, LogLevel.Error);
            }
            bReadTmpFile = true;
            return bRet;
        }

        /// <summary>
        /// Uses System.IO.File directly, not fileSystem, and overwrites the target. A missing
        /// source returns true without copying, and only an exception during the copy returns
        /// false.
        /// </summary>
        private bool CopyFromFileToNewPath(string srcPath, string filepath)
        {
            bool bRet = true;
            try
            {
                if (File.Exists(srcPath))
                {
                    File.Copy(srcPath, filepath, true);
                }
            }
            catch (Exception e)
            {
                Loger.WriteLine("CopyFromFileToNewPath failed: " + e.Message, LogLevel.Error);
                bRet = false;
            }
            return bRet;
        }

        /// <summary>
        /// Parses the temp database if none is loaded, renames the master playlist, writes the
        /// database and pushes all temp files to the device. This happens immediately, without
        /// SuspendSync/PerformSync.
        /// </summary>
        public void SetDefaultplaylistName(string strname)
        {
            bool bRet = true;
            if (itunesDB == null)
            {
                bRet = ParseCDB(out this.itunesDB);
            }
            
            if (bRet)
            {
                long masterpid = 0;
                iTunesCDBHelper.GetMasterPlaylistPid(itunesDB, out masterpid);
                iTunesCDBHelper.EditPlayList(itunesDB, masterpid, strname);
                CreateNewiTunesDB(this.itunesDB);
                CompleteOperationCopyFilesToDev();
            }
        }

        /// <summary>
        /// The itunesDB parameter hides the field of the same name. A rebuilt database lands in the
        /// parameter and is written through CreateNewiTunesDB, while the field is left untouched.
        /// </summary>
        public bool RepairiPodDevice(iTunesCDB itunesDB, bool bRepairCDB, string devname, string devtype, string firwireid, string devpath, string uuid, int hashtype)
        {
            try
            {
                if (bRepairCDB)
                {
                    // RepairediTunesCDBFile builds a new database from the device name, type and
                    // firewire id. If it fails, the method stops before anything is written.
                    bRepairCDB = iTunesCDBHelper.RepairediTunesCDBFile((int)FileType.Music, devtype, devname, firwireid, out itunesDB);
                    if (!bRepairCDB)
                    {
                        return false;
                    }
                    CreateNewiTunesDB(itunesDB);
                }


                string productTypeLower = devtype.Trim().ToLower().Replace(" ", string.Empty);
                // For nano5/6/7 products a folder "iTunes Library.itlp" is ensured under the
                // device path. A Library.itdb database is created inside it only when that file
                // does not exist yet.
                if (productTypeLower.Contains("nano6") || productTypeLower.Contains("nano5") || productTypeLower.Contains("nano7"))
                {
                    string strnanopath = Path.Combine(devpath, "iPod_Control\\iTunes\\iTunes Library.itlp");
                    if (!Directory.Exists(strnanopath))
                    {
                        Directory.CreateDirectory(strnanopath);
                    }
                    if (!File.Exists(Path.Combine(strnanopath, "Library.itdb")))
                    {
                        iTunesCDBHelper.RepairedNanoSQLiteDB(itunesDB, strnanopath, devtype, uuid, hashtype);
                    }
                }
                
            }
            catch (Exception e)
            {
                Loger.WriteLine("RepairiPodDevice failed: " + e, LogLevel.Error); 
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the master playlist name from the database, parsing the temp copy first if
        /// needed. When parsing fails, productType is returned as the name and the result is still
        /// true. Only an exception gives false.
        /// </summary>
        public bool GetDefaultplaylistName(out string strname)
        {
            strname = string.Empty;
            bool bRet = true;
            try
            {
                if (itunesDB == null)
                {
                    bRet = ParseCDB(out this.itunesDB);
                }
                if (bRet)
                {
                    strname = iTunesCDBHelper.GetMasterPlaylistName(itunesDB);
                }
                else
                {
                    strname = productType;
                }
                Loger.WriteLine("GetDefaultplaylistName  is :" + strname, LogLevel.Error);
            }
            catch
            {

                return false;
            }
            return true;

        }

        /// <summary>
        /// Replaces m_listPlaylist with a new list built from the loaded database, and does nothing
        /// when no database is loaded.
        /// </summary>
        private void GetAllPlayLists()
        {
            if (itunesDB == null)
            {
                Loger.WriteLine("IPOD-> GetAllPlayLists itunesDB is null", LogLevel.MethodValue);
                return;
            }
            m_listPlaylist.Clear();
            m_listPlaylist = iTunesCDBHelper.GetAllPlayLists(itunesDB);
            Loger.WriteLine(string.Format("IPOD-> GetAllPlayLists end playlistCount ={0}", m_listPlaylist.Count), LogLevel.End);
        }

        /// <summary>
        /// Linear search of the media cache by id. Playlist entries whose track is not in
        /// m_listMedia yield null.
        /// </summary>
        iPodMedia GetPlaylistItem(long pid)
        {
            for (int i = 0; i < m_listMedia.Count; i++)
            {
                if (pid == (long)(m_listMedia[i].Id))
                {
                    return m_listMedia[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Reads the playlist's item ids from the database and keeps those whose cached media
        /// matches one of the kinds for category. Ids missing from m_listMedia are dropped. Returns
        /// null only when the temp database cannot be parsed.
        /// </summary>
        public long[] GetPlaylistTracks(long playlist_pid, MediaDBCategoryType category)
        {

            long[] pids = new long[1];
            int count = 0;
            List<long> listRet = new List<long>();
            bool bRet = true;
            if (itunesDB == null)
            {
                bRet = ParseCDB(out this.itunesDB);
            }

            if ( bRet)
            {
                iTunesCDBHelper.GetPlaylistItemPids(playlist_pid, itunesDB, out pids, out count);
                int i = 0;
                int[] cattypes = MediaDBType2Values(category);
                for (i = 0; i < count; i++)
                {
                    iPodMedia InfoTmp = new iPodMedia();
                    InfoTmp = GetPlaylistItem((long)(pids[i]));
                    if (InfoTmp == null)
                    {
                        continue;
                    }
                    foreach (int catype in cattypes)
                    {
                        // A track passes when all bits of its Category are also set in the kind
                        // value. With Category 4 and kind 6, 4 & 6 is 4, which equals Category, so
                        // it matches.
                        if ((int)InfoTmp.Category == ((int)InfoTmp.Category & catype))
                        {
                            listRet.Add(InfoTmp.Id);
                            break;
                        }
                    }
                }
            }
            else
            {
                return null;
            }
            return listRet.ToArray();
        }

        /// <summary>
        /// Rebuilds the three media caches by reading every track of the loaded database by index
        /// and copying its fields into an iPodMedia. addorder is set to the track's index and
        /// MaxAddOrder to the track count.
        /// </summary>
        private void GetAllMedias()
        {
            if (itunesDB == null)
            {
                Loger.WriteLine("IPOD-> MediaDB GetAllMedias itunesDB is null", LogLevel.MethodValue);
                return;
            }

            MaxAddOrder = 0;
            m_listMedia.Clear();
            musicList.Clear();
            videoList.Clear();
            m_nTrackCount = iTunesCDBHelper.GetMediaAllCount(itunesDB);

            for (int i = 0; i < m_nTrackCount; i++)
            {
                iPodMedia info = new iPodMedia();
                iTunesDB_Track track = new iTunesDB_Track();
                iTunesCDBHelper.GetMediaTrack(i, itunesDB, out track);

                info.Id = track.ituensdb_track.pid;                
                info.FileSize = track.ituensdb_track.filesize;
                info.Bitrate = (int)track.ituensdb_track.bitrate;
                info.BPM = track.ituensdb_track.BPM;
                info.Volume = track.ituensdb_track.Volume;
                // A stored timestamp of 0 means "not set". Those dates keep their default value
                // instead of converting to the 1904 epoch start.
                if (track.ituensdb_track.LastPlayedTime != 0)
                {
                    info.LastPlayDate = DateTimeUtils.DateTimeFrom1904((long)track.ituensdb_track.LastPlayedTime);
                }
                if (track.ituensdb_track.LastSkipped != 0)
                {
                    info.LastSkipDate = DateTimeUtils.DateTimeFrom1904((long)track.ituensdb_track.LastSkipped);
                }
                if (track.ituensdb_track.addtime != 0)
                {
                    info.AddedTime = DateTimeUtils.DateTimeFrom1904((long)track.ituensdb_track.addtime);
                }
                if (track.ituensdb_track.modifytime != 0)
                {
                    info.ModifiedTime = DateTimeUtils.DateTimeFrom1904((long)track.ituensdb_track.modifytime);
                }
                if (track.ituensdb_track.ReleaseData != 0)
                {
                    info.ReleasedDate = DateTimeUtils.DateTimeFrom1904((long)track.ituensdb_track.ReleaseData);
                }
                info.Category = iTunesCDBHelper.MediaCategoryToMediaType((int)track.ituensdb_track.MediaType);
                info.MediaType = (track.ituensdb_track.MovieFileFlag == 1) ? MediaDBType.Video : MediaDBType.Audio;
                info.MediaKind = (int)track.ituensdb_track.MediaType; 
                info.SampleRate = (int)track.ituensdb_track.sampleRate;
                info.Year = (int)track.ituensdb_track.year;
                info.Season = (int)track.ituensdb_track.SeasonNumber;
                info.PlayCountUser = (int)track.ituensdb_track.playCount;
                info.TrackCount = (int)track.ituensdb_track.TotalTracks;
                info.TrackNumber = (int)track.ituensdb_track.TrackNumber;
                info.Duration = track.ituensdb_track.length;
                info.DiscNumber = (int)track.ituensdb_track.DiscNumber;
                info.DiscCount = (int)track.ituensdb_track.TotalDisc;
                info.Rating = (int)track.ituensdb_track.StartRating;
                if (track.ituensdb_track.Purchased != 0)
                {
                    info.PurchasedDate = DateTimeUtils.DateTimeFrom1904((long)track.ituensdb_track.Purchased);
                }
                info.EpisodeNumber = (int)track.ituensdb_track.EpisodeNumber;
                info.SkipCountUser = (int)track.ituensdb_track.Skipcount;
                info.AlbumRating = (int)track.ituensdb_track.AlbumStars;
                info.SkipWhenShuffling = track.ituensdb_track.Skip_when_shuffling;

                info.RememberPlaybackPosition = track.ituensdb_track.Remember_playback_position;

                info.Name = track.title;

                // Stored paths use ':' as separator. A leading ':' marks a path relative to the
                // device root, so ":iPod_Control:Music:F00:a.mp3" becomes
                // DevicePath\iPod_Control\Music\F00\a.mp3. Other paths only have ':' replaced.
                string strPath = track.path.Replace(':', Path.DirectorySeparatorChar);
                if (track.path.StartsWith(":") && track.path.Length > 1)
                {
                    strPath = Path.Combine(device.DevicePath, track.path.Substring(1).Replace(':', Path.DirectorySeparatorChar));
                }
                info.Path = strPath;
                info.Album = track.album;
                info.Artist = track.artist;
                info.Genre = track.genre;
                info.Description = track.description;
                info.Composer = track.composer;
                info.Artist = track.artist;
                info.AlbumArtist = track.albumartist;

                info.Comments = track.comments;
                // Extra fields are kept in Properties under MediaPropertyKind keys. Properties.Add
                // is called once per key on this freshly created object.
                info.Properties.Add(MediaPropertyKind.TYPMediaKindEnumValue, track.kind);
                info.Properties.Add(MediaPropertyKind.iTunesDBCategory, track.category);
                info.Properties.Add(MediaPropertyKind.TVShow, track.EpisodeShow);
                info.Properties.Add(MediaPropertyKind.EpisodeID, track.EpisodeID);
                info.Properties.Add(MediaPropertyKind.Grouping, track.grouping);
                m_nTotalMediaSize += info.FileSize;
                info.addorder = i;
                MaxAddOrder = i+1;
                // MediaType is set to exactly Video or Audio above, so each track lands in exactly
                // one of the two split lists as well as in m_listMedia.
                if ((info.MediaType & MediaDBType.Video) == MediaDBType.Video)
                {
                    videoList.Add(info);
                }
                else if ((info.MediaType & MediaDBType.Audio) == MediaDBType.Audio)
                {
                    musicList.Add(info);
                }
                m_listMedia.Add(info);
            }
            Loger.WriteLine("IPOD-> MediaDB GetAllMedias() Media Count = " + m_listMedia.Count, LogLevel.MethodValue);
        }

        /// <summary>
        /// Returns 0 for every title, so ModifyDevShowMediaOrder inserts new media at the front of
        /// m_listMedia.
        /// </summary>
        private int CompareFromMediaList(string mediaTitle)
        {
            int ret = 0;
            return ret;
        }

        private void ModifyDevShowMediaOrder(iPodMedia addmedia)
        {
            int pos = CompareFromMediaList(addmedia.Name);
            m_listMedia.Insert(pos, addmedia);
        }

        /// <summary>
        /// Parses the temp database into itunesDB and writes its XML form to m_strDBXmlPath. If the
        /// temp file is missing or fails to parse, itunesDB is set to null. Exceptions are only
        /// logged.
        /// </summary>
        private void ChangeiTunesDBToXMLFile()
        {
            try{
            if (fileSystem.FileExists(m_striTunesDBPath))
            {
                bool bret = ParseCDB(out this.itunesDB);
                if (bret)
                {
                    using (FileStream fs = new FileStream(this.m_strDBXmlPath, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
                    {
                        iTunesCDBHelper.ReadCDBXMLContent(this.itunesDB, fs);
                    }
                }
                else
                {
                    itunesDB = null;
                }
            }
            else
            {
                itunesDB = null;
            }
        }
            catch(Exception x)
            {

                Loger.WriteLine("ChangeiTunesDBToXMLFile () error is: " + x.Message, LogLevel.Error);
            }
        }
        /// <summary>
        /// Reads the whole XML file at m_strDBXmlPath and decodes it as UTF-8. A missing file or a
        /// read error leaves strcontent empty.
        /// </summary>
        private void GetXMLFileContent(out string strcontent)
        {
            strcontent = string.Empty;
            try
            {
                byte[] Read;
                long streamLength = 0;
                
                if (File.Exists(m_strDBXmlPath))
                {
                    FileInfo info = new FileInfo(m_strDBXmlPath);
                    streamLength = info.Length;
                    Read = new byte[streamLength];
                    FileStream fs = new FileStream(m_strDBXmlPath, FileMode.Open);
                    fs.Read(Read, 0, (int)streamLength);

                    fs.Close();
                    strcontent = System.Text.Encoding.UTF8.GetString(Read);
                }               
            }
            catch (Exception)
            {               
            }

        }
        /// <summary>
        /// Regenerates the XML file and reloads itunesDB. strcontent is set to empty here and is
        /// not filled from the file.
        /// </summary>
        private void GetitunesDBContent(out string strcontent)
        {
            strcontent = string.Empty;
            ChangeiTunesDBToXMLFile();
        }

        /// <summary>
        /// Always parses the temp copy (m_striTunesDBPath), never the device file, using the format
        /// chosen by nitunesCDB.
        /// </summary>
        private bool ParseCDB(out iTunesCDB itunesDB)
        {
            return iTunesCDBHelper.ParseCDB(fileSystem, m_striTunesDBPath, this.nitunesCDB, out itunesDB);
        }

        /// <summary>
        /// Queued operations only mark pending work through HasOperation. The outermost PerformSync
        /// clears them, and Refresh skips reloading while any are pending.
        /// </summary>
        private bool AddNormalOperation(IProgress progress)
        {
            normalOperations.Add(new Operation(progress));
            return true;
        }

        /// <summary>
        /// Keeps the upload's thumbnail alive until PerformSync disposes it in its cleanup.
        /// </summary>
        private bool AddUploadOperation(long id, string uid, string mediaPath, IFileProvider source, Bitmap thumbnail, IProgress progress)
        {
            uploadOperations.Add(new UploadOperation(id, uid, mediaPath, source, thumbnail, progress));
            return true;
        }

        /// <summary>
        /// Adds up the database's track counts for each media kind that category maps to. The count
        /// comes from the database rather than from m_listMedia.
        /// </summary>
        public int GetCount(MediaDBCategoryType type)
        {
            int count = 0;

            int[] types = MediaDBType2Values(type);
            foreach (int t in types)
            {
                count += iTunesCDBHelper.GetMediaTrackCount(itunesDB, t);
            }
            return count;
        }

        /// <summary>
        /// Same sum as GetCount, but returns false with count 0 when no database is loaded.
        /// </summary>
        public bool GetMediaCount(out int count, MediaDBCategoryType category)
        {
            count = 0;

            if (itunesDB == null)
            {
                return false;
            }

            int[] cattypes = MediaDBType2Values(category);

            foreach (int catype in cattypes)
            {
                count += iTunesCDBHelper.GetMediaTrackCount(itunesDB, catype);
            }
            return true;
        }

        /// <summary>
        /// Adds up FileSize over the cached media whose Category equals one of the kind values for
        /// type. Returns false only when no database is loaded.
        /// </summary>
        public bool GetSize(out long size, MediaDBCategoryType type)
        {
            size = 0;
            if (itunesDB == null)
            {
                return false;
            }

            int count = m_listMedia.Count;
            int i = 0;
            int[] cattypes = MediaDBType2Values(type);
            for (i = 0; i < count; i++)
            {
                foreach (int catype in cattypes)
                {
                    if ((int)m_listMedia[i].Category == catype)
                    {
                        size += m_listMedia[i].FileSize;
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Runs GetSize, records OK or Error on progress, and always calls FireComplete before
        /// returning.
        /// </summary>
        public bool GetMediaSize(out long size, MediaDBCategoryType category, IProgress progress)
        {
            bool ret = GetSize(out size, category);
            if (!ret)
            {
                progress.ErrorText = "GetSize Error";
                progress.SyncResult = SyncResult.Error;
            }
            else
            {
                progress.SyncResult = SyncResult.OK;
            }
            progress.FireComplete();
            return ret;
        }

        /// <summary>
        /// Queues one "delete_track" dictionary with the media id into operations for each cached
        /// media of the category. Neither the database nor the device files are touched here.
        /// GetMediasByType never returns null, so this returns true.
        /// </summary>
        public bool Clear(MediaDBCategoryType type)
        {
            Media[] medias = GetMedias(type);
            if (medias == null)
            {
                return false;
            }
            foreach (Media media in medias)
            {
                NSDictionary dict = new NSDictionary();
                dict.Add("operation", "delete_track");
                dict.Add("pid", media.Id);
                operations.Add(dict);
            }
            return true;
        }

        /// <summary>
        /// Wraps Clear(category) in SuspendSync/PerformSync and queues a normal operation.
        /// PerformSync runs even when an exception is caught.
        /// </summary>
        public bool Clear(MediaDBCategoryType category, IProgress progress)
        {
            try
            {
                SuspendSync();
                Clear(category);

                AddNormalOperation(progress);
                return true;
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB Clear() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        /// <summary>
        /// Unlike GetPlaylistTracks, this needs an exact match between a cached media's Category
        /// and a kind value. It returns an empty array rather than null when nothing matches.
        /// </summary>
        private Media[] GetMediasByType(MediaDBCategoryType category)
        {
            List<Media> mediaList = new List<Media>();
            int count = m_listMedia.Count;
            int i = 0;
            int[] cattypes = MediaDBType2Values(category);
            for (i = 0; i < count; i++)
            {
                foreach (int catype in cattypes)
                {
                    if ((int)m_listMedia[i].Category == catype)
                    {
                        mediaList.Add(m_listMedia[i]);
                        break;
                    }
                }
            }
            return mediaList.ToArray();
        }

        /// <summary>
        /// Both Audio and Video flags return every cached media. One flag returns that split list,
        /// and neither returns null.
        /// </summary>
        public Media[] GetMedias(MediaDBType mediatype)
        {
            if ((mediatype & MediaDBType.Audio) == MediaDBType.Audio && (mediatype & MediaDBType.Video) == MediaDBType.Video)
            {
                return m_listMedia.ToArray();
            }
            else if ((mediatype & MediaDBType.Video) == MediaDBType.Video)
            {
                return videoList.ToArray();
            }
            else if ((mediatype & MediaDBType.Audio) == MediaDBType.Audio)
            {
                return musicList.ToArray();
            }
            return null;
        }


        public Media[] GetMedias(MediaDBCategoryType category)
        {
            Loger.WriteLine("GetMedias is run ",LogLevel.Error);
            return this.GetMediasByType(category);
        }

        /// <summary>
        /// Linear search of m_listMedia by id. Returns null when the id is not cached.
        /// </summary>
        public Media GetMedia(long id)
        {
            foreach (Media media in m_listMedia)
            {
                if (media.Id == id)
                {
                    return media;
                }
            }
            return null;
        }

        /// <summary>
        /// Writes the edited fields into the loaded database and mirrors only Name into the cache.
        /// The change reaches the device through PerformSync in the finally block.
        /// </summary>
        public bool EditMedia(Media media, IProgress progress)
        {
            try
            {
                SuspendSync();
                if (itunesDB != null)
                {
                    // bArtworkDBOK is cleared so the PerformSync below skips copying the artwork
                    // database in CopyTmpFileToDev. It is set back only after that sync.
                    bArtworkDBOK = false;
                    bool ret = iTunesCDBHelper.EditiPodMedia(itunesDB, media);
                    if (ret)
                    {
                        int index = m_listMedia.FindIndex(info => info.Id == media.Id);
                        if (index >= 0)
                        {
                            m_listMedia[index].Name = media.Name;
                        }
                    }
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB EditMedia() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
                bArtworkDBOK = true;
            }
        }

        /// <summary>
        /// Removes a track everywhere it is referenced: database entry, iTunesSD entry, artwork
        /// item, media file on the device, cache entry, each playlist and the default playlist.
        /// When the id is not cached or no database is loaded, nothing is removed but a normal
        /// operation is still queued and true returned.
        /// </summary>
        public bool DeleteMedia(long id, IProgress progress)
        {
           
            Loger.WriteLine("DeleteMedia start", LogLevel.Error); 
            try
            {
                SuspendSync();

                Media media = GetMedia(id);
                if (itunesDB != null && media != null)
                {
                    iTunesCDBHelper.DeleteiPodMedia(itunesDB, id);
                    if (bWriteiTunesSD)
                    {
                        iTunesSDHelper.DelMediaFromiTunesSD(itunesSD, media);
                    }
                    ArtworkHelper.DelArtworkDBItem(ArtworkIthmbs.ToArray(), artWork, media.Id, 0, m_strDevArtworkDBRootPath);

                    // The media file is deleted from the device at once, before PerformSync writes
                    // the updated database.
                    DelFromDev(media.Path);
                    int index = m_listMedia.FindIndex(info => info.Id == id);
                    if (index >= 0)
                    {
                        m_listMedia.RemoveAt(index);
                    }
                    int iPlayListCount;
                    // Return value 0 is treated as success. index is reused as the playlist loop
                    // counter after the cache removal above.
                    if (itunesDB.GetPlayListCount(out iPlayListCount) == 0)
                    {
                        for (index = 0; index < iPlayListCount; index++)
                        {
                            long playListPID;
                            if (itunesDB.GetPlayListPid(index, out playListPID) == 0)
                            {
                                iTunesCDBHelper.RemoveMediaFromPlaylist(itunesDB, playListPID, id);
                            }
                        }
                    }
                    iTunesCDBHelper.RemoveMediaFromDefaultPlaylist(itunesDB, id);
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB DeleteMedia() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        /// <summary>
        /// Streams the cached media's file from the device into storage with a 1 MiB buffer.
        /// FireComplete is called here only on the two failure paths, where an unknown id or a
        /// missing file sets SyncResult to Error.
        /// </summary>
        public bool DownloadMedia(long id, IFileConsumer storage, IProgress process)
        {
            Media media = GetMedia(id);
            if (media != null)
            {
                if (fileSystem.FileExists(media.Path))
                {
                    using (Stream source = fileSystem.Open(media.Path, OpenMode.ReadOnly))
                    {
                        using (Stream destStream = storage.Create(FileOptions.SequentialScan))
                        {
                            const int BIG_BUFFER_SIZE = 1 * 1024 * 1024;
                            StreamProcessCopyer copyer = new StreamProcessCopyer(source, destStream, process, null, BIG_BUFFER_SIZE);
                            copyer.Excute();
                            return true;
                        }
                    }
                }
                else
                {
                    process.ErrorText = "MedieFile do not Exsist";
                    process.SyncResult = SyncResult.Error;
                }
            }
            else
            {
                process.ErrorText = "MediaInfo do not Exsist";
                process.SyncResult = SyncResult.Error;
            }
            process.FireComplete();
            return false;
        }

        public bool CreateNewId(out long mediaId)
        {
            // The id comes from IOSUtils.GenerateRandomLongId. BeginAddMedia and BeginAddPlaylist
            // use the same generator.
            mediaId = IOSUtils.GenerateRandomLongId();
            return true;
        }

        private bool DelFromDev(string filepath)
        {
            bool bRet = fileSystem.DeleteFile(filepath);
            return bRet;
        }

        /// <summary>
        /// Builds a device path under UPLOAD_DIR in a randomly named folder, created if missing.
        /// GetRandomMusicName gets 3 for shuffle products and 49 otherwise. File names are drawn
        /// again until one is unused, and the source extension is kept.
        /// </summary>
        string GenerateUniFilePath(string filename)
        {
            string pathDir = string.Empty;
            if (bWriteiTunesSD)
            {
                pathDir = UPLOAD_DIR + IOSUtils.GetRandomMusicName(3);
            }
            else
            {
                pathDir = UPLOAD_DIR + IOSUtils.GetRandomMusicName(49);
            }
            if (!fileSystem.DirectoryExists(pathDir))
            {
                fileSystem.CreateDirectory(pathDir);
            }
            string strFilename = IOSUtils.GetRandomFileName();
            string filepathTmp = pathDir + "/" + strFilename + Path.GetExtension(filename);
            while (fileSystem.FileExists(filepathTmp))
            {
                strFilename = IOSUtils.GetRandomFileName();
                filepathTmp = pathDir + "/" + strFilename + Path.GetExtension(filename);
            }
            return pathDir + "/" + strFilename + Path.GetExtension(filename);
        }

        /// <summary>
        /// Wraps the stream in a MediaFile and lets the tag library pick a reader. Returns null,
        /// after logging, when the format cannot be read.
        /// </summary>
        private static AbstractMetaFile CreateTagFile(string name, Stream srcStream)
        {
            MediaFile mediaFile = new MediaFile(name, srcStream);
            try
            {
                return AbstractMetaFile.Create(mediaFile);
            }
            catch (Exception e)
            {
                Loger.WriteLine("CreateTagFile Error" + e.Message, LogLevel.Error);
                return null;
            }
        }

        /// <summary>
        /// Uses the first embedded picture from the tag file when there is one. For a video without
        /// a picture it asks the remote media info COM object for a thumbnail instead. Returns null
        /// when neither gives an image.
        /// </summary>
        private Bitmap GetArtwork(AbstractMetaFile tagFile, string name, Stream srcStream, MediaDBType type)
        {

            Bitmap image = null;
            if (tagFile != null)
            {
                if (tagFile.Tag.Pictures.Length > 0)
                {
                    IPicture pic = tagFile.Tag.Pictures[0];
                    byte[] data = pic.Data.Data;
                    if (data != null && data.Length > 0)
                    {
                        using (MemoryStream picStream = new MemoryStream(data))
                        {
                            using (Image srcImage = Image.FromStream(picStream))
                            {
                                // The picture is copied into a new Bitmap so it stays valid after
                                // picStream and srcImage are disposed.
                                image = new Bitmap(srcImage);
                            }
                        }
                    }
                }
                else
                {
                    image = null;
                }
            }

            IMarshalBitmapData bitmapData = null;
            IRemoteMediaInfo remoteInfo = null;
            // The thumbnail call reads srcStream from the start. The saved position is restored in
            // finally so the caller's read position is unchanged even on failure.
            long pos = srcStream.Position;
            try
            {
                srcStream.Position = 0;

                remoteInfo = RemoteMediaInfoHelper.CreateInstance();
                //第一次获取影片封面，先取成快速的;
                if (image == null && type == MediaDBType.Video)
                {
                    double seek = 3;
                    bitmapData = remoteInfo.GetThumbnail(name, new ComStreamProvider(srcStream, name, false), 480, 240, DEC_MODEL.MODEL_VIDEO_MOVIE, ref seek);
                    using (Image srcImage = MarshalBitmapData.ToBitmap(bitmapData))
                    {
                        image = new Bitmap(srcImage);
                    }
                    COMHelper.DisposeComObject(bitmapData);
                }
            }
            catch (Exception x)
            {
                Loger.WriteLine(String.Format("Get MediaInfo Exception:{0}", x.StackTrace), LogLevel.Error);
            }
            finally
            {
                srcStream.Position = pos;
                COMHelper.DisposeComObject(remoteInfo);
            }
            return image;
        }

        /// <summary>
        /// Checks free space, loads the database and artwork if needed, parses the source's
        /// metadata, copies the file to the device, then adds the track to the database, default
        /// playlist, cache and (for shuffle) the iTunesSD data. Everything runs inside
        /// SuspendSync/PerformSync, and progress completes once.
        /// </summary>
        public bool UploadMedia(long mediaId, string name, string fileName, string filepath, IFileProvider source, MediaDBCategoryType category, IProgress progress)
        {
            string strErorr;
            bool bRet;
            bool bFireComplete = false;
            try
            {
                Loger.WriteLine("start UploadMedia " + name, LogLevel.End);

                // Fails fast, before SuspendSync, with SpaceIsInsufficient. The outer finally
                // still calls PerformSync, but bFireComplete is false, so FireComplete is not
                // called twice.
                if (!iPodMediaDataManger.IsSpaceEnough(device))
                {
                    strErorr = "PC is no enough space";
                    Loger.WriteLine(strErorr, LogLevel.Error);
                    progress.ErrorText = strErorr;
                    progress.ErrorCode = (int)SyncSongResult.SpaceIsInsufficient;
                    progress.SyncResult = SyncResult.Error;
                    progress.FireComplete();
                    return false;
                }

                if (itunesDB == null)
                {
                    // A temp database that fails to load is rebuilt through RepairCDB.
                    bool bRetLoadCDB = iTunesCDBHelper.IsCDBNoProblem(fileSystem, m_strDeviTunesDB, m_striTunesDBPath, nitunesCDB, out itunesDB);
                    if (!bRetLoadCDB)
                    {
                        itunesDB = iTunesCDBHelper.RepairCDB(this, device, m_strDeviTunesDB);
                    }
                }

                if (artWork == null)
                {
                    // Without a parsed artwork object, no artwork item can be added for this
                    // upload.
                    BeginArtworkRead(null);
                }

                SuspendSync();
                if (source == null)
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.FireComplete();
                    return false;
                }
#region 得到传输Items信息和封面Image
                Bitmap image;
                iPodMedia info = new iPodMedia();
                info.Id = mediaId;
                Stream sourceStream = source.OpenRead(FileOptions.RandomAccess);
                try
                {
                    List<string> lstItems = new List<string>();
                    // ParseMediaStream fills info, sets its destination path under the device
                    // root, and returns the cover image. Early returns inside this block call
                    // FireComplete themselves and leave bFireComplete false.
                    if (!iPodMediaDataManger.ParseMediaStream(info, fileName, sourceStream, category, device.DevicePath, lstItems, out image))
                    {
                        progress.SyncResult = SyncResult.Error;
                        progress.FireComplete();
                        return false;
                    }
                    // A filepath that already exists on the device is reused as the destination.
                    // Its folder name plus fileName becomes the Location string.
                    if (!string.IsNullOrEmpty(filepath)&&fileSystem.FileExists(filepath) && filepath.ToLower().Contains(device.DevicePath.ToLower()))
                    {
                        info.Path = filepath;
                        string strDir = Path.GetDirectoryName(filepath);
                        string strLocationOne = Path.GetFileNameWithoutExtension(strDir);
                        info.Location = strLocationOne + "/" + fileName;
                        lstItems.Add(info.Location);
                    }

                    DriveInfo drivinfo = new DriveInfo(Environment.SystemDirectory);
                    DriveInfo driveInfoipod = new DriveInfo(m_stripodRootpath);

                    // The device must keep 1048576 bytes (1 MiB) free beyond the file, so a 10 MiB
                    // file needs just over 11 MiB available.
                    if (driveInfoipod.AvailableFreeSpace-1048576 <= info.FileSize)
                    {
                        Loger.WriteLine("Threre  is not enough space on the Device.", LogLevel.MethodValue);
                        progress.SyncResult = SyncResult.Error;
                        progress.FireComplete();
                        return false;
                    }
                    // strDstPath keeps the full local path for the copy. info.Path keeps the part
                    // from the first separator, with '/' separators, so
                    // "E:\iPod_Control\Music\F00\a.mp3" becomes "/iPod_Control/Music/F00/a.mp3".
                    string strDstPath = info.Path;
                    char split = Path.DirectorySeparatorChar;
                    int pos = info.Path.IndexOf(split);
                    info.Path = info.Path.Substring(pos);
                    info.Path = info.Path.Replace(split, '/');
                    info.addorder = MaxAddOrder;
                    m_listMedia.Add(info);
                    MaxAddOrder++;
                    if (info.Category == MediaDBCategoryType.iTunesU || info.Category == MediaDBCategoryType.Podcast)
                    {
                        iTunesCDBHelper.PodcastORiTunesUPlaylistExsit(itunesDB, m_listPlaylist, info, FamilyID);
                    }

                    int nWidth = 0;
                    int nHeight = 0;

                    // Artwork is added only when the temp artwork database exists, a cover image
                    // was found and more than one image file name is known. Otherwise
                    // ArtworkCacheId and artworksize both stay 0.
                    if (fileSystem.FileExists(m_strArtworkDBPath) && image!=null&&ArtworkIthmbs != null && ArtworkIthmbs.Count > 1)
                    {
                        // artworksize is width × height − 1, so a 320×320 cover gives 102399.
                        // ArtworkCacheId receives the newly assigned artwork id.
                        nWidth = image.Width * image.Height - 1;
                        int id = ArtworkHelper.GetNexArtworkID(artWork);
                        ArtworkHelper.AddArtworkItem(ArtworkIthmbs.ToArray(), artWork, image, info.Id, id, m_strDevArtworkDBRootPath);
                        nHeight = id;
                    }
                    info.ArtworkCacheId = nHeight;
                    info.artworksize = nWidth;
                    // An existing file at the destination is not overwritten. The database entry
                    // is added either way.
                    if (!System.IO.File.Exists(strDstPath))
                    {
                        string direPath = Path.GetDirectoryName(strDstPath);
                        if (!fileSystem.DirectoryExists(direPath))
                        {
                            fileSystem.CreateDirectory(direPath);
                        }
                        sourceStream.Position = 0;
                        using (Stream destStream = fileSystem.Open(strDstPath, OpenMode.WriteNew))
                        {
                            const int BUFFER_SIZE = 1 * 1024 * 1024;
                            // A separate Progress object is passed, so the caller's progress is
                            // not advanced by the copy itself.
                            StreamProcessCopyer copyer = new StreamProcessCopyer(sourceStream, destStream, new Progress(), null, BUFFER_SIZE, false);
                            copyer.Excute();
                            destStream.Close();
                        }
                    }
                    if (itunesDB != null)
                    {
                        iTunesCDBHelper.AddiPodMedia(itunesDB, info, category, info.ArtworkCacheId, info.artworksize, FamilyID);
                        iTunesCDBHelper.AddMediaToDefaultPlaylist(itunesDB, info.Id);
                        if (bWriteiTunesSD)
                        {
                            iTunesSDHelper.AddMediaToiTunesSD(itunesSD, info);
                        }
                    }                
                    // The queued upload keeps the source and the cover image. PerformSync disposes
                    // the image when it clears the queue.
                    bRet = AddUploadOperation(info.Id, info.Id.ToString(), info.Path, source, image, progress);
                    bFireComplete = true;
                }
                finally
                {
                    if (sourceStream != null)
                    {
                        sourceStream.Dispose();
                    }
                }
#endregion
            }
            catch (Exception x)
            {
                Loger.WriteLine(String.Format("Upload Media FileOperation Exception:{0}", x.StackTrace), LogLevel.Error);
                bRet = false;
                bFireComplete = true;
            }
            finally
            {
               
                // PerformSync runs before FireComplete, so listeners are notified only after the
                // database write has been attempted.
                PerformSync();
                if (progress != null && bFireComplete)
               {
                    progress.FireComplete();
               }
            }
            return bRet;
        }

        /// <summary>
        /// Ids given to uploads are final, so the fixed id equals the upload id.
        /// </summary>
        public bool FixId(long uploadId, out long fixedId)
        {
            fixedId = uploadId;
            return true;
        }

        /// <summary>
        /// Returns cached playlists that are not the master playlist, have no podcast flag, and
        /// whose distinguished value is neither 34 nor 11. Each one is looked up in the database to
        /// read those flags, so a database must be loaded.
        /// </summary>
        IPlayListInfo[] GetiPodPlaylists()
        {
            List<iPodPlayListInfo> list = new List<iPodPlayListInfo>();
            foreach (iPodPlayListInfo playlist in m_listPlaylist)
            {

                MEDIA_PLAYLIST iPodPlaylist;
                iPodPlaylist = new MEDIA_PLAYLIST();
                iTunesCDBHelper.GetMediaPlayLists(playlist.Id, itunesDB, out iPodPlaylist);
                if ((iPodPlaylist.isMasterPlaylistflag == 0) && (iPodPlaylist.podcastFlag == 0) && (iPodPlaylist.distinguished != 34) && (iPodPlaylist.distinguished != 11))
                {
                    list.Add(playlist);
                }
            }
            return list.ToArray();
        }

        public IPlayListInfo[] GetPlaylists()
        {
            Loger.WriteLine("GetPlaylists is run ", LogLevel.Error);
            return this.GetiPodPlaylists();
        }

        /// <summary>
        /// Linear search of m_listPlaylist, which is filled by Refresh and by PerformSync.
        /// </summary>
        public IPlayListInfo GetPlaylist(long id)
        {
            for (int i = 0; i < m_listPlaylist.Count; i++)
            {
                if (id == (long)(m_listPlaylist[i].Id))
                {
                    return m_listPlaylist[i];
                }
            }
            return null;
        }

        public long[] GetPlaylistMedias(long id, MediaDBCategoryType category) 
        {
            Loger.WriteLine("GetPlaylistMedias is run ", LogLevel.Error);
            return GetPlaylistTracks(id, category);
        }

        /// <summary>
        /// Creates a Common playlist with a random id and the current time as both timestamps, and
        /// adds it to the database when one is loaded. The returned object is set even when no
        /// database is loaded.
        /// </summary>
        public bool AddPlaylist(string title, out IPlayListInfo playlist, IProgress progress)
        {
            try
            {
                SuspendSync();
                long playlistId = IOSUtils.GenerateRandomLongId();
                playlist = new PlayListBase(playlistId, title, string.Empty, DateTime.Now, DateTime.Now, false, false, false, null, null, DistinguishedKind.Common);
                IPlayListInfo newplaylist = playlist;

                if (itunesDB != null)
                {
                    iTunesCDBHelper.AddPlayList(itunesDB, newplaylist);
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB AddPlaylist() error is " + x.Message, LogLevel.Error);
                playlist = null;
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        /// <summary>
        /// Removes the playlist from the loaded database. m_listPlaylist is refreshed by the
        /// PerformSync in finally.
        /// </summary>
        public bool DeletePlaylist(long id, IProgress progress)
        {
            try
            {
                SuspendSync();

                if (itunesDB != null)
                {
                    iTunesCDBHelper.DeletePlaylist(itunesDB, id);
                }
                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB DeletePlaylist() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        /// <summary>
        /// Renames the playlist in the loaded database. The device copy is updated by the outermost
        /// PerformSync.
        /// </summary>
        public bool EditPlaylist(long id, string title, IProgress progress)
        {
            try
            {
                SuspendSync();

                if (itunesDB != null)
                {
                    iTunesCDBHelper.EditPlayList(itunesDB, id, title);
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB EditPlaylist() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        public bool AddMediaToPlaylist(long id, long mediaId, IProgress progress)
        {
            try
            {
                SuspendSync();

                if (itunesDB != null)
                {
                    // Adding to the master playlist is skipped, but a normal operation is still
                    // queued and true returned. Uploads add tracks to the default playlist through
                    // AddMediaToDefaultPlaylist.
                    if (!iTunesCDBHelper.IsMasterPlaylistPid(itunesDB, id))
                    {
                        iTunesCDBHelper.AddMediaToPlayList(itunesDB, id, mediaId);
                    }
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB AddMediaToPlaylist() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        /// <summary>
        /// Removes the track from the playlist only. The track stays in the database and the cache.
        /// </summary>
        public bool RemoveMediaFromPlaylist(long id, long mediaId, IProgress progress)
        {
            try
            {
                SuspendSync();

                if (itunesDB != null)
                {
                    iTunesCDBHelper.RemoveMediaFromPlaylist(itunesDB, id, mediaId);
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB RemoveMediaFromPlaylist() error is " + x.Message, LogLevel.Error);
                return false;
            }
            finally
            {
                PerformSync();
            }
        }
             

        /// <summary>
        /// Turns category flags into the media kind values stored in the database. Podcast,
        /// iTunesU, MusicVideo and TVShow each map to two kinds, so Music|Podcast gives Music,
        /// Podcast and VideoPodcast. No flags give an empty array.
        /// </summary>
        private int[] MediaDBType2Values(MediaDBCategoryType type)
        {
            List<int> iipodTypes = new List<int>();
            if ((type & MediaDBCategoryType.Music) == MediaDBCategoryType.Music)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindMusic);
            }
            if ((type & MediaDBCategoryType.Movie) == MediaDBCategoryType.Movie)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindMovie);
            }
            if ((type & MediaDBCategoryType.Podcast) == MediaDBCategoryType.Podcast)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindPodcast);
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindVideoPodcast);
            }
            if ((type & MediaDBCategoryType.iTunesU) == MediaDBCategoryType.iTunesU)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindiTunesU);
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindiTunesUViedo);
            }
            if ((type & MediaDBCategoryType.Audiobook) == MediaDBCategoryType.Audiobook)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindAudiobook);
            }
            if ((type & MediaDBCategoryType.MusicVideo) == MediaDBCategoryType.MusicVideo)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindMusicVideo);
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindiTunesMusicVideo);
            }
            if ((type & MediaDBCategoryType.TVShow) == MediaDBCategoryType.TVShow)
            {
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindTVShow);
                iipodTypes.Add((int)TYPMediaKindEnumValue.TYPKindMovCiTunesTVShow);
            }
            return iipodTypes.ToArray();
        }

        /// <summary>
        /// The order of checks matters: "shuffle", "nano1" and "nano2" are matched before the
        /// general "nano" case. "nano6", "nano7" and "classic" get the full set. Other nano or
        /// "video" products get everything except iTunesU. Anything else gets Music only.
        /// </summary>
        public MediaDBCategoryType GetSupportCategory()
        {
            string productTypeLower = productType.ToLower();
            if (productTypeLower.Contains("shuffle") || productTypeLower.Contains("nano1") || productTypeLower.Contains("nano2"))
            {
                return MediaDBCategoryType.Music | MediaDBCategoryType.Podcast | MediaDBCategoryType.Audiobook;
            }
            if (productTypeLower.Contains("nano6")||productTypeLower.Contains("nano7") || productTypeLower.Contains("classic"))
            {
                return MediaDBCategoryType.Music | MediaDBCategoryType.Movie | MediaDBCategoryType.Podcast |
                        MediaDBCategoryType.Audiobook | MediaDBCategoryType.iTunesU |
                        MediaDBCategoryType.MusicVideo | MediaDBCategoryType.TVShow;
            }
            if (productTypeLower.Contains("nano") || productTypeLower.Contains("video"))
            {
                return MediaDBCategoryType.Music | MediaDBCategoryType.Movie | MediaDBCategoryType.Podcast |
                        MediaDBCategoryType.Audiobook |
                        MediaDBCategoryType.MusicVideo | MediaDBCategoryType.TVShow;
            }

                return MediaDBCategoryType.Music;
        }

        /// <summary>
        /// A non-forced refresh is subject to the 5000 ms throttle and the pending-operation check.
        /// </summary>
        public bool Refresh(IProgress progress)
        {
            return Refresh(false, progress);
        }

        /// <summary>
        /// Checks the device database through IsCDBNoProblem, then releases that object, clears all
        /// caches and parses the temp copy again before reloading media and playlists. A failed
        /// load reports DeviceIsNoValid, and a failed parse or missing temp file reports
        /// DatabaseIsDoing.
        /// </summary>
        bool BeginCDBReady(IProgress progress)
        {
            bool bret = iTunesCDBHelper.IsCDBNoProblem(fileSystem, m_strDeviTunesDB, m_striTunesDBPath, nitunesCDB, out itunesDB);
            if (!bret)
            {
                if (progress != null)
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.ErrorCode = (int)SyncSongResult.DeviceIsNoValid;
                    progress.ErrorText = "the ipod cdb load failed!";
                }
                return false;
            }

            // bret is reset to false, so the block below always runs when the temp file exists.
            bret = false;
            if (fileSystem.FileExists(m_striTunesDBPath))
            {

                if (!bret)
                {
                    if (itunesDB != null)
                    {
                        iTunesCDBHelper.ReleaseiTunesCDB(itunesDB);
                        itunesDB = null;
                        m_listMedia.Clear();
                        musicList.Clear();
                        videoList.Clear();
                        m_listPlaylist.Clear();
                    }
                    bret = ParseCDB(out this.itunesDB);
                    if (bret)
                    {                      
                        GetAllMedias();
                        GetAllPlayLists();
                    }
                }
            }

            if (!bret)
            {
                Loger.WriteLine("MediaDB CDBReady() parseCDB failed", LogLevel.Error);
                if (progress != null)
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.ErrorCode = (int)SyncSongResult.DatabaseIsDoing;
                    progress.ErrorText = "MediaDatebase do not Exists";
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Parses the temp iTunesSD only for shuffle products whose temp copy exists. Every other
        /// case returns true without touching itunesSD.
        /// </summary>
        bool BeginSDReady(IProgress progress)
        {
            if (fileSystem.FileExists(m_striTunesSDPath))
            {
                if (bWriteiTunesSD)
                {
                    bool bret = iTunesSDHelper.ParseSD(m_striTunesSDPath, out itunesSD);
                    if (!bret)
                    {
                        Loger.WriteLine("MediaDB Refresh() ParseSD failed", LogLevel.Error);
                        if (progress != null)
                        {
                            progress.SyncResult = SyncResult.Error;
                            progress.ErrorCode = (int)SyncSongResult.DatabaseIsDoing;
                            progress.ErrorText = "MediaDatebase iTunesSD do not Exists";
                        }
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Parses the temp artwork database into a fresh COM artwork object, writes its XML form
        /// and reads the image file list once. Only an exception makes this return false and set
        /// the progress error.
        /// </summary>
        bool BeginArtworkRead(IProgress progress)
        {
            try
            {
                // Family ids from iPod3g through iPhone1g, inclusive, skip artwork reading
                // entirely and still return true.
                if (FamilyID < (int)ProductTypeFamilyID.iPod3g || FamilyID > (int)ProductTypeFamilyID.iPhone1g)
                {
                    if (fileSystem.FileExists(m_strArtworkDBPath))
                    {
                        Loger.WriteLine("MediaDB Refresh() Read ArtwrokDB", LogLevel.Error);
                        using (Stream artFileStream = fileSystem.Open(m_strArtworkDBPath, OpenMode.ReadOnly))
                        {
                            // A file of 4 bytes or less is ignored, leaving any previous artwork
                            // object and bArtworkDBOK as they were.
                            if (artFileStream.Length > 4)
                            {
                                byte[] data = new byte[artFileStream.Length];
                                artFileStream.Read(data, 0, (int)artFileStream.Length);

                                if (artWork != null)
                                {
                                    // The previous COM object is released before it is replaced,
                                    // so each parse owns exactly one artwork object.
                                    Marshal.ReleaseComObject(artWork);
                                }
                                artWork = IOSFactory.CreateObject(typeof(IArtWork)) as IArtWork;

                                int artret = artWork.Parse(data, data.Length);
                                if (artret == 0)
                                {
                                    bArtworkDBOK = true;
                                    ArtworkHelper.WriteArtworkDBXmlToLocal(data, m_strArtworkXmlPath);
                                }
                                else
                                {
                                    bArtworkDBOK = false;
                                }

                                // bIthmbsOK stays true once set, so a later parse keeps the first
                                // image file list.
                                if (!bIthmbsOK && bArtworkDBOK)
                                {
                                    bIthmbsOK = GetArtworkIthmbs();
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception xep)
            {
                Loger.WriteLine("MediaDB BeginArtworkRead read  failed is: " + xep.Message, LogLevel.Error);
                if (progress != null)
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.ErrorCode = (int)SyncSongResult.DatabaseIsDoing;
                    progress.ErrorText = "MediaDatebase  is doing";
                }
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reports progress at two steps, then copies the artwork database (not the track database)
        /// to temp and runs the database, iTunesSD and artwork stages in order. The first stage
        /// that fails completes progress and returns false. An early DoProgress failure also fails.
        /// </summary>
        public bool Refresh(bool forceRefresh, IProgress progress)
        {
            try
            {
                Loger.WriteLine("Refresh Media",LogLevel.Error);
                if (progress != null && !CamDBHelper.DoProgress(progress, 30, 50))
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.FireComplete();
                    return false;
                }
                
                // && binds tighter than ||, so the refresh is skipped when a non-forced call comes
                // within the throttle window, or when operations are pending, or while temp files
                // are being copied. A skipped refresh returns true without completing progress.
                if (!forceRefresh && Environment.TickCount - lastRefreshTime < REFRESH_FADE_TIME ||
                    this.HasOperation||!bReadTmpFile)
                {
                    this.lastRefreshTime = Environment.TickCount;
                    return true;
                }

                if (progress != null && !CamDBHelper.DoProgress(progress, 60, 80))
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.FireComplete();
                    return false;
                }
                lastRefreshTime = Environment.TickCount;

                // bcopycdb is false, so the temp database is not refreshed from the device here,
                // and BeginCDBReady re-parses the existing temp copy.
                bool bret = CopyDevMangeerFileToTmp(true,false);

                if (!BeginCDBReady(progress))
                {
                    if (progress != null)
                    {
                        progress.FireComplete();
                    }
                    return false;
                }
                if (!BeginSDReady(progress))
                {
                    if (progress != null)
                    {
                        progress.FireComplete();
                    }
                    return false;
                }
                if(! BeginArtworkRead(progress))
                {
                    if (progress != null)
                    {
                        progress.FireComplete();
                    }
                    return false;
                }
            }
            catch (Exception x)
            {
                Loger.WriteLine("Refush failed: " + x, LogLevel.Error);
                if (progress != null)
                {
                    progress.SyncResult = SyncResult.Error;
                    progress.ErrorText = "Refush failed";
                    progress.FireComplete();
                }
                return false;
            }

            lastRefreshTime = Environment.TickCount;
            if (progress != null)
            {
                progress.SyncResult = SyncResult.OK;
                progress.FireComplete();
            }
            return true;
        }

        /// <summary>
        /// Returns true for a null or empty path, a zero-length file, or any error reading the
        /// file's length, which includes a missing file.
        /// </summary>
        private bool IsFileNullEmpty(string strFilePath)
        {
            if (string.IsNullOrEmpty(strFilePath))
            {
                return true;
            }
            bool bRes = false;
            try
            {
                FileInfo info = new FileInfo(strFilePath);
                bRes = info.Length == 0;
            }
            catch (Exception)
            {
                bRes = true;
            }
            return bRes;
        }

        /// <summary>
        /// Calls nest: three SuspendSync calls need three PerformSync calls before anything is
        /// written.
        /// </summary>
        public void SuspendSync()
        {
            syncLevel++;
            if (syncLevel == 1)
            {
                Loger.WriteLine("SupendSync() syncLevel = 1", LogLevel.Normal);
            }
        }

        /// <summary>
        /// Always returns true and does nothing else.
        /// </summary>
        private bool ExcuteCommand()
        {
            return true;
        }

        /// <summary>
        /// Rebuilds a playlist's contents. An existing list is emptied after its cached members are
        /// recorded, and a missing list is created first. Podcast and iTunesU lists are then filled
        /// with every cached media of that category. Any other kind gets its recorded members back,
        /// which for a new list is none.
        /// </summary>
        private void FixSmartPlaylist(iPodPlayListInfo playlist)
        {
            long playlistId = playlist.Id;
            bool bRet = false;
            long[] memberIds = new long[0];
            if (iTunesCDBHelper.ExistPlaylist(itunesDB, playlistId))
            {
                long itemId;
                int Pos;
                // GetPlaylistMedias with All keeps only ids found in m_listMedia, so members
                // missing from the cache are not re-added.
                memberIds = GetPlaylistMedias(playlistId, MediaDBCategoryType.All);
                if (itunesDB.GetPlayListItemCount(playlistId, out Pos) == (int)CtdbError.CDB_ERROR_NONE)
                {
                    // Items are removed from the last index down, so each deletion does not shift
                    // the positions still to be visited.
                    for (int index = Pos - 1; index >= 0; index--)
                    {
                        if (itunesDB.GetPlayListItem(playlistId, index, out itemId) == (int)CtdbError.CDB_ERROR_NONE)
                        {
                            itunesDB.DelPlayListItem(playlistId, itemId);
                        }
                    }
                }
                bRet = true;
            }
            else
            {
                // The new list is a normal playlist. Its podcast flag is 1 only for the Podcast
                // kind, and its creation time is stored in the 1904 epoch.
                bRet = itunesDB.AddPlayList(playlistId, 0, 0, (int)PlaylistType.PT_Normal, playlist.DistinguishedKind == DistinguishedKind.Podcast ? 1 : 0, 0, 0, 0, (int)playlist.DistinguishedKind, 0, (int)DateTimeUtils.ToEpoch1904(playlist.CreateTime), playlist.Title) == (int)CtdbError.CDB_ERROR_NONE;
            }
            if (bRet)
            {
                DistinguishedKind compare = playlist.DistinguishedKind;
                switch (compare)
                {                    
                    case DistinguishedKind.Podcast:
                        Media[] mediasPodcast = GetMedias(MediaDBCategoryType.Podcast);
                        foreach (Media mediaItem in mediasPodcast)
                        {
                            iPodMedia ipod = (iPodMedia)mediaItem;
                            iTunesCDBHelper.AddMediaToPlayList(itunesDB, playlistId, ipod.Id);
                        }
                        break;
                    case DistinguishedKind.iTunesU:
                        Media[] medias = GetMedias(MediaDBCategoryType.iTunesU);
                        foreach (Media meidia in medias)
                        {
                            iPodMedia ipod = (iPodMedia)meidia;
                            iTunesCDBHelper.AddMediaToPlayList(itunesDB, playlistId, ipod.Id);
                        }
                        break;
                    default:
                        // For lists that are not Podcast or iTunesU, the members read before the
                        // list was emptied above are added again.
                        long[] ids = memberIds;
                        foreach (long id in ids)
                        {
                            iTunesCDBHelper.AddMediaToPlayList(itunesDB, playlistId, id);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Undoes one SuspendSync. At depth 0 it writes the iTunesSD data, repairs smart, podcast
        /// and iTunesU playlists, writes the artwork database, writes the track database and copies
        /// the temp files to the device unless a repair is in progress. Whatever happens, the
        /// queued operations are cleared and upload thumbnails disposed.
        /// </summary>
        public void PerformSync()
        {
            Loger.WriteLine("PerformSync", LogLevel.MethodValue);
            // Extra PerformSync calls with no matching SuspendSync return here and leave the
            // counter at 0.
            if (syncLevel <= 0)
            {
                return;
            }
            --syncLevel;
            if (syncLevel == 0)
            {
                Loger.WriteLine("syncLevel == 0", LogLevel.MethodValue);
                try
                {
                    if (bWriteiTunesSD)
                    {
                        // bArtworkDBOK is cleared for shuffle products before the iTunesSD write.
                        // It is not set back in this method.
                        bArtworkDBOK = false;
                        if(itunesSD != null)
                        {
                            using (Stream fileSD = fileSystem.Open(m_striTunesSDPath, OpenMode.WriteNew))
                            {
                                iTunesSDHelper.WriteiTunesSD(itunesSD, fileSD);
                            }
                        }
                    }

                    if (itunesDB != null)
                    {
                        GetAllPlayLists();
                        //Ensure refresh all playlist.
                        foreach (iPodPlayListInfo item in m_listPlaylist.ToArray())
                        {
                            if (item.Smart || item.DistinguishedKind == DistinguishedKind.iTunesU || item.DistinguishedKind == DistinguishedKind.Podcast)
                            {
                                FixSmartPlaylist(item);
                            }
                        }


                        bool bCreateNew = false;
                        // The artwork database is first written to the temp file. If that fails, a
                        // new artwork database is created on the device and copied back to temp.
                        // Otherwise the temp file is copied to the device.
                        using (Stream artWriteStream = fileSystem.Open(m_strArtworkDBPath, OpenMode.WriteNew))
                        {
                            if (!ArtworkHelper.WriteArtworkDB(artWork, artWriteStream))
                            {
                                bCreateNew = true;
                            }
                        }
                        if (bCreateNew)
                        {
                            if (ArtworkHelper.CreateNewArtworkDB(artWork, m_strDevArtworkDBRootPath, fileSystem, device.FamilyId))
                            {
                                File.Copy(m_strDevArtworkDBFullPath, m_strArtworkDBPath, true);
                            }
                        }
                        else
                        {
                            File.Copy(m_strArtworkDBPath, m_strDevArtworkDBFullPath, true);
                        }

                        bool ret = true;
                        // CreateNewiTunesDB already copies the database to the device outside
                        // repair mode. CompleteOperationCopyFilesToDev then copies it again
                        // together with the iTunesSD and artwork files.
                        if (CreateNewiTunesDB(this.itunesDB))
                        {
                            if (!IsRepair)
                            {
                                ret = CompleteOperationCopyFilesToDev();
                            }

                            Loger.WriteLine("MediaDb Complete performSync()", LogLevel.End);
                        }
                    }
                }
                catch (Exception y)
                {
                    Loger.WriteLine("MediaDB performSync() error is :" + y.Message, LogLevel.Error);
                }
                finally
                {
                    // This cleanup runs only at depth 0. Thumbnails are disposed here because
                    // UploadMedia hands ownership to the queued operation.
                    normalOperations.Clear();
                    foreach (UploadOperation op in uploadOperations)
                    {
                        if (op.Thumbnail != null)
                        {
                            op.Thumbnail.Dispose();
                        }
                    }
                    uploadOperations.Clear();
                }
            }
        }

        /// <summary>
        /// A forced refresh with no progress, which bypasses the throttle but not the
        /// pending-operation or copy-in-progress checks.
        /// </summary>
        public void BeginRead()
        {
            Refresh(true, null);
        }

        public void EndRead()
        {
        }

        /// <summary>
        /// While IsRepair is set, database writes stay in the temp folder. EndRepair clears the
        /// flag and copies everything to the device in one step.
        /// </summary>
        public bool BeginRepair()
        {
            IsRepair = true;
            return true;
        }

        public bool EndRepair()
        {
            IsRepair = false;
            return CompleteOperationCopyFilesToDev();
        }

        /// <summary>
        /// Serializes tmpDB into the temp database file. For Hashtype 1 it keys the write with
        /// FirewireID and applies CreateHash58iTunesDB, otherwise it uses the UDID. Outside repair
        /// mode it then copies the file to the device. Any exception returns false.
        /// </summary>
        private bool CreateNewiTunesDB(iTunesCDB tmpDB)
        {
            try
            {
                using (Stream dbStream = fileSystem.Open(m_striTunesDBPath, OpenMode.WriteNew))
                {
                    iTunesCDBHelper.ReadCDBContent(tmpDB, productType, Hashtype == 1 ? FirewireID : uniqueDeviceID, dbStream);
                    dbStream.Close();
                }
                if (Hashtype == 1)
                {
                    iTunesCDBHelper.CreateHash58iTunesDB(m_striTunesDBPath, FirewireID);
                }
                if (!IsRepair)
                {
                    CopyFromFileToNewPath(m_striTunesDBPath, m_strDeviTunesDB);
                }
                return true;
            }
            catch (Exception e)
            {
                Loger.WriteLine("MeidaDB CreateNewiTunesDB() error is: " + e.Message, LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Wraps CopyTmpFileToDev and turns an exception into a logged false.
        /// </summary>
        private bool CompleteOperationCopyFilesToDev()
        {
            bool ret = true;
            try
            {
                ret = CopyTmpFileToDev();
            }
            catch (Exception e)
            {
                Loger.WriteLine("MeidaDB CompleteOperationCopyFilesToDev() error is: " + e.Message, LogLevel.Error);
                ret = false;
            }
            return ret;
        }
      

        /// <summary>
        /// Holds only the progress of a queued edit. Its presence in normalOperations is what
        /// HasOperation reports.
        /// </summary>
        public class Operation
        {
            IProgress progress;
            public Operation(IProgress progress)
            {
                this.progress = progress;
            }

            public IProgress Progress
            {
                get
                {
                    return progress;
                }
            }
        }

        /// <summary>
        /// Holds an add-order number exposed as Id and a sort name. The class body declares only
        /// these two values, their properties and two constructors.
        /// </summary>
        public class MediaItemSort :IComparetor
        {
            int addsort;
            string sortname;

            public MediaItemSort()
            {
            }

            public MediaItemSort( int id, string name)
            {
                addsort = id;
                sortname = name;
            }

            public int Id
            {
                get { return addsort; }
                set { addsort = value; }
            }

            public string SortName
            {
                get { return sortname; }
                set { sortname = value; }
            }
        }

        /// <summary>
        /// Records an upload until the outermost PerformSync: the media id, its id string, device
        /// path, source and cover bitmap. The bitmap is disposed when the queue is cleared.
        /// </summary>
        public class UploadOperation : Operation
        {
            long id;
            string uid;
            IFileProvider source;
            public StepsProgress stepsProgress;
            string mediaPath;
            Bitmap thumbnail;
            bool uploadComplete;

            public UploadOperation(long id, string uid, string mediaPath, IFileProvider source, Bitmap thumbnail, IProgress progress)
                : base(progress)
            {
                this.id = id;
                this.uid = uid;
                this.source = source;
                this.mediaPath = mediaPath;
                this.thumbnail = thumbnail;
            }

            public long Id
            {
                get { return id; }
            }

            public string Uid
            {
                get { return uid; }
            }

            public string MediaPath
            {
                get { return mediaPath; }
            }

            public IFileProvider Source
            {
                get { return source; }
            }

            public Bitmap Thumbnail
            {
                get { return thumbnail; }
            }

            public bool UploadComplete
            {
                get { return uploadComplete; }
                set
                {
                    uploadComplete = value;
                }
            }
        }

        /// <summary>
        /// True while any edit or upload is queued, that is, between the edit and the outermost
        /// PerformSync.
        /// </summary>
        public bool HasOperation
        {
            get
            {
                return normalOperations.Count > 0 || uploadOperations.Count > 0;
            }
        }


        #region Dispose
        /// <summary>
        /// 对象得销毁;
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }
        #endregion


        #region
        /// <summary>
        /// Drops the database and iTunesSD references and empties the caches. m_listMedia and
        /// m_listPlaylist are set to null, so methods that use them cannot run afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (itunesDB != null)
            {
                itunesDB = null;
            }
            if (itunesSD != null)
            {
                itunesSD = null;
            }
            if (m_listMedia != null)
            {
                m_listMedia.Clear();
                m_listMedia = null;
            }
            if (m_listPlaylist != null)
            {
                m_listPlaylist.Clear();
                m_listPlaylist = null;
            }
            musicList.Clear();
            videoList.Clear();
        }
        #endregion

        /// <summary>
        /// Ids are final when created, so EndAddMedia and EndAddPlaylist return the id unchanged.
        /// </summary>
        public bool BeginAddMedia(out long mediaId, MediaDBCategoryType category)
        {
            mediaId = IOSUtils.GenerateRandomLongId();
            return true;
        }

        public bool EndAddMedia(long uploadId, MediaDBCategoryType category, out long fixedId)
        {
            fixedId = uploadId;
            return true;
        }

        public bool BeginAddPlaylist(out long id)
        {
            id = IOSUtils.GenerateRandomLongId();
            return true;
        }

        public bool AddPlaylist(long id, string title, out IPlayListInfo playlist, IProgress progress)
        {
            try
            {
                SuspendSync();
                // The id passed in, as returned by BeginAddPlaylist, becomes the playlist's id.
                playlist = new PlayListBase(id, title, string.Empty, DateTime.Now, DateTime.Now, false, false, false, null, null, DistinguishedKind.Common);
                IPlayListInfo newplaylist = playlist;

                if (itunesDB != null)
                {
                    iTunesCDBHelper.AddPlayList(itunesDB, newplaylist);
                }

                return AddNormalOperation(progress);
            }
            catch (Exception x)
            {
                Loger.WriteLine("MediaDB AddPlaylist() error is " + x.Message, LogLevel.Error);
                playlist = null;
                return false;
            }
            finally
            {
                PerformSync();
            }
        }

        public bool EndAddPlaylist(long id, out long fixedId)
        {
            fixedId = id;
            return true;
        }
        /// <summary>
        /// Returns true with the cached media's ArtworkCacheId when the id belongs to a podcast.
        /// Returns false for an empty cache or a non-podcast match. An id that is not cached
        /// returns true with 0.
        /// </summary>
        private bool GetPodcastMediaArtworkPid(long pid, out long artworpid)
        {
            artworpid = 0;
            int count = m_listMedia.Count;
            if (count <= 0)
            {
                return false;
            }
            int i = 0;
            for (i = 0; i < count; i++)
            {
                if (m_listMedia[i].Id == pid)
                {
                    if (m_listMedia[i].Category == MediaDBCategoryType.Podcast)
                    {
                        artworpid = m_listMedia[i].ArtworkCacheId;
                        break;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Streams the cover of a media item into storage. The device artwork database must exist,
        /// the temp copy must be parsed and valid, and no temp copy may be in progress. The item
        /// closest to width and height is chosen and read up to RetryCount.R3 times with a 200 ms
        /// pause between tries. Progress is completed on every path.
        /// </summary>
        public bool ReadArtwork(long id, IFileConsumer storage, int height, int width, IProgress progress)
        {

            if (!fileSystem.FileExists(m_strDevArtworkDBFullPath))
            {
                progress.SyncResult = SyncResult.Error;
                progress.ErrorText = "Artwork is not exist";
                Loger.WriteLine(progress.ErrorText, LogLevel.Error);
                progress.FireComplete();
                return false;
            }
            if (artWork == null || !bArtworkDBOK||!bReadTmpFile)
            {
                progress.SyncResult = SyncResult.Error;
                progress.ErrorText = "Artwork is null";
                Loger.WriteLine(progress.ErrorText, LogLevel.Error);
                progress.FireComplete();
                return false;
            }

            int nitemcount = 0;
            // Artwork items are looked up with the fixed value 320 and the device artwork folder.
            ArtworkItem[] artworkItems = ArtworkHelper.GetAtrworkItems(320, artWork, id, 0, m_strDevArtworkDBRootPath, out nitemcount);
            if (artworkItems == null || artworkItems.Length == 0)
            {
                progress.SyncResult = SyncResult.Error;
                progress.ErrorText = "UploadItem has not Artwork";
                progress.FireComplete();
                return false;
            }
            
            bool bret = false;
            ArtworkItem selectItem = ArtworkHelper.GetProperArtWorkItem(width, height,artworkItems);
            if (selectItem == null)
            {
                progress.SyncResult = SyncResult.Error;
                progress.ErrorText = "UploadItem has not Artwork";
                progress.FireComplete();
                return false;
            }

            if (fileSystem.FileExists(selectItem.ArtworkFilePath))
            {
                for (int retrycount = 0; retrycount < (int)RetryCount.R3; retrycount++)
                {

                    using (Stream artfile = fileSystem.Open(selectItem.ArtworkFilePath, OpenMode.ReadOnly))
                    {
                        // A new destination stream is created on each try, so a failed attempt
                        // does not leave partial data ahead of the next one.
                        using (Stream dst = storage.Create(FileOptions.SequentialScan))
                        {
                            bret = ArtworkHelper.ReadArtwork(selectItem, artfile, dst, progress);
                        }
                    }
                    if (bret)
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(200);
                }
                progress.SyncResult = bret ? SyncResult.OK : SyncResult.Error;
                progress.FireComplete();
                return bret;
            }
            progress.SyncResult = SyncResult.Error;
            progress.ErrorText = "Artwork is not exist";
            progress.FireComplete();
            return bret;
        }
        #region IBatchDB 成员

        /// <summary>
        /// Exposes the database object currently loaded. It is null until a parse or load has
        /// succeeded.
        /// </summary>
        public iTunesCDB ITunesCDB
        {
            get 
            {
                return itunesDB;
            }
        }

        /// <summary>
        /// The device's firewire id in lowercase. CreateNewiTunesDB uses it when Hashtype is 1.
        /// </summary>
        public string FirewireID
        {
            get
            {
                return device._firewireId.ToLower();
            }
        }
        #endregion
        /// <summary>
        /// Passes every IProgress member through to the wrapped progress and adds a Complete event
        /// for ITaskProgresser users.
        /// </summary>
        public class ProgressAdapter : IProgress, ITaskProgresser
        {
            IProgress owner;
            public ProgressAdapter(IProgress progress)
            {
                owner = progress;
            }

            #region IProgress 成员

            public void FireComplete()
            {
                // The wrapped progress completes first, and only then are Complete handlers raised
                // with this adapter as sender.
                owner.FireComplete();
                this.OnComplete(EventArgs.Empty);
            }

            public bool UserAbort
            {
                get { return owner.UserAbort; }
            }

            public object SyncRoot
            {
                get { return owner.SyncRoot; }
            }

            public string ErrorText
            {
                get
                {
                    return owner.ErrorText;
                }
                set
                {
                    owner.ErrorText = value;
                }
            }

            public int ErrorCode
            {
                get
                {
                    return owner.ErrorCode;
                }
                set
                {
                    owner.ErrorCode = value;
                }
            }

            public SyncResult SyncResult
            {
                get
                {
                    return owner.SyncResult;
                }
                set
                {
                    owner.SyncResult = value;
                }
            }

            public void OnProgress(int percent)
            {
                owner.OnProgress(percent);
            }

            public int ProgressPercentage
            {
                get { return owner.ProgressPercentage; }
            }

            #endregion


            #region ITaskProgresser 成员

            protected virtual void OnComplete(EventArgs e)
            {
                // The handler is copied to a local first, so a handler removed between the null
                // check and the call cannot cause a null call.
                EventHandler handler = Complete;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            public event EventHandler Complete;

            #endregion
        }

        /// <summary>
        /// Reports support for both importing and exporting media.
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get 
            {
                return MobileSyncSupports.SupportImportMedia | MobileSyncSupports.SupportExportMedia;
            }
        }
    }
}
