/*
 * Represents one device backup folder and resolves paths of the files stored in it. Load checks
 * that the required files exist, reads two property lists into a status record and a manifest
 * record, overlays values from the info file, and builds the file list from one of two index
 * files. Path properties return a stored file's path only when that file exists, and empty
 * otherwise. FindFile maps a device path to a stored file through that list, so it needs a
 * successful Load first, because Files stays null until then.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ZALRELIN.Device.iTunesBackup;

namespace ZALRELIN.Device
{
    /// <summary>
    /// A device backup folder and the records that describe it.
    /// </summary>
    public class ItunesBackupFolder : FNK, XVH, LJL, OJL, JJL, KJL, MJL
    {
        private bool _IsEncrypted;
        private BackupDeviceMediator _Device;
        private StatusRecord _Status;
        private MainFestRecord _Manifest;
        private bool _IsLoaded;
        /// <summary>
        /// Set in Load from the status version, and decides the path layout that GetFilePath uses.
        /// </summary>
        private bool _UsesSubfolders;
        private List<MAF> _Files;
        private string _DisplayName = string.Empty;
        /// <summary>
        /// Starts as construction time, then is replaced by the info record's date and finally by
        /// the status date during Load.
        /// </summary>
        private DateTime _LastBackupDate = DateTime.Now;

        public ItunesBackupFolder(string folder)
            : base(folder)
        {
        }

        /// <summary>
        /// Reads the status, manifest and file index of the backup.
        /// </summary>
        /// <returns>true if the folder holds a usable backup</returns>
        public bool Load()
        {
            // Any exception escaping the steps below is traced and turns into false, so a scan
            // such as GetDevices simply skips the folder.
            try
            {
                // Only success is cached, so calling Load again on a folder that failed repeats
                // every check.
                if (_IsLoaded)
                {
                    return _IsLoaded;
                }
                string _infoPath = Path.Combine(OS, TDH.I(1));
                string _indexPath = Path.Combine(OS, TDH.I(22));
                string _newIndexPath = Path.Combine(OS, TDH.I(49));
                bool _hasIndex = File.Exists(_indexPath);
                bool _hasNewIndex = File.Exists(_newIndexPath);
                // Because && binds tighter than ||, this fails when the info file is missing or
                // when both index files are missing.
                if (!File.Exists(_infoPath) || !_hasIndex && !_hasNewIndex)
                {
                    _IsLoaded = false;
                    return _IsLoaded;
                }
                // ReadRecord swallows read errors and falls back to a newly created record with
                // default values.
                _Status = ReadRecord<StatusRecord>(TDH.I(72));
                _Manifest = ReadRecord<MainFestRecord>(TDH.I(97));
                // Values from the info file overwrite the manifest's. An error here, such as an
                // unparsable version string, is ignored and keeps the values set so far.
                try
                {
                    TQK _info = TQK.I(_infoPath);
                    if (_info.ContainsKey(TDH.I(126)))
                    {
                        _Manifest.IMEI = _info[TDH.I(126)].ToString();
                    }
                    if (_info.ContainsKey(TDH.I(135)))
                    {
                        _Manifest.DisplayName = _info[TDH.I(135)].ToString();
                    }
                    if (_info.ContainsKey(TDH.I(160)))
                    {
                        _Manifest.MyiTunesVersion = new Version(_info[TDH.I(160)].ToString());
                    }
                    if (_info.ContainsKey(TDH.I(135)))
                    {
                        _DisplayName = _info[TDH.I(135)].ToString();
                    }
                }
                catch
                {
                }
                // The info file is read again as a manifest record and overrides the values just
                // set. If this throws partway, the fields assigned before the failure keep their
                // new values.
                try
                {
                    MainFestRecord _record = ReadRecord<MainFestRecord>(TDH.I(1));
                    _Manifest.IMEI = _record.IMEI;
                    _Manifest.DisplayName = _record.DisplayName;
                    _Manifest.MyiTunesVersion = new Version(_record.iTunesVersion);
                    _DisplayName = _record.DisplayName;
                    _LastBackupDate = _record.LastBackupDate;
                }
                catch
                {
                }
                // A major version of 3 or more means each stored file sits in a subfolder named by
                // its first two characters, e.g. "3.0" gives true. A missing or malformed version
                // throws into the outer catch.
                _UsesSubfolders = new Version(_Status.Version).Major >= 3;
                // NHB and OHB return empty for a missing file, and File.Exists of an empty string
                // is false. So either one missing fails the load without marking it loaded.
                if (!File.Exists(NHB) || !File.Exists(OHB))
                {
                    return false;
                }
                // The status date takes precedence over the date from the info record.
                _LastBackupDate = _Status.Date.ToLocalTime();
                _IsEncrypted = _Manifest.IsEncrypted;
                // The newer index file is used when both exist.
                KAF _index = new KAF(_hasNewIndex ? _newIndexPath : _indexPath);
                _Files = new List<MAF>(_index.I.Values);
                _IsLoaded = true;
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex);
                return false;
            }
        }

        /// <summary>
        /// Reads a property list of the backup folder into a record, dropping unwanted characters from its keys.
        /// </summary>
        private T ReadRecord<T>(string fileName) where T : class
        {
            // Starting from a fresh instance means a missing or unreadable file still yields a
            // record. T needs a public parameterless constructor for this.
            T _result = Activator.CreateInstance<T>();
            try
            {
                TQK _source = TQK.I(Path.Combine(SG, fileName));
                if (_source != null)
                {
                    TQK _clean = new TQK();
                    foreach (KeyValuePair<string, object> _pair in _source)
                    {
                        // Two fixed substrings are stripped from every key before the pairs are
                        // mapped onto the record's members.
                        _clean.Add(_pair.Key.Replace(TDH.I(189), string.Empty).Replace(TDH.I(192), string.Empty), _pair.Value);
                    }
                    // If the mapper returns something other than a T, the cast gives null, which
                    // replaces the default record.
                    _result = new ARK().I(_clean, typeof(T)) as T;
                }
            }
            catch (Exception)
            {
            }
            return _result;
        }

        /// <summary>
        /// Returns the path of a stored file inside the backup folder.
        /// </summary>
        public string GetFilePath(string fileName)
        {
            // E.g. the name "ab12" becomes OS/ab/ab12. A name shorter than two characters makes
            // Substring throw.
            if (_UsesSubfolders)
            {
                return QE.I(new string[] { OS, fileName.Substring(0, 2), fileName });
            }
            return Path.Combine(OS, fileName);
        }

        /// <summary>
        /// Returns an empty string rather than null for a missing file, so callers can test the
        /// result with File.Exists.
        /// </summary>
        private string GetExistingFilePath(string fileName)
        {
            string _path = GetFilePath(fileName);
            if (File.Exists(_path))
            {
                return _path;
            }
            return string.Empty;
        }

        public StatusRecord NT
        {
            get { return _Status; }
        }

        public List<MAF> Files
        {
            get { return _Files; }
        }

        public MainFestRecord Manifest
        {
            get { return _Manifest; }
        }

        public string NHB
        {
            // NHB through ZHB, apart from XHB and YHB, each resolve one fixed stored file name
            // inside the backup folder.
            get { return GetExistingFilePath(TDH.I(195)); }
        }

        public string OHB
        {
            get { return GetExistingFilePath(TDH.I(276)); }
        }

        public string PHB
        {
            get { return GetExistingFilePath(TDH.I(357)); }
        }

        public string QHB
        {
            get { return GetExistingFilePath(TDH.I(438)); }
        }

        public string RHB
        {
            get { return GetExistingFilePath(TDH.I(519)); }
        }

        public string SHB
        {
            get { return GetExistingFilePath(TDH.I(600)); }
        }

        public string THB
        {
            get { return GetExistingFilePath(TDH.I(681)); }
        }

        public string UHB
        {
            get { return GetExistingFilePath(TDH.I(762)); }
        }

        public string VHB
        {
            get { return GetExistingFilePath(TDH.I(843)); }
        }

        public string WHB
        {
            get { return GetExistingFilePath(TDH.I(924)); }
        }

        public string XHB
        {
            get
            {
                // Unlike the others, this file is looked up in the user's music folder, not in the
                // backup folder.
                string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), TDH.I(1005));
                if (File.Exists(_path))
                {
                    return _path;
                }
                return string.Empty;
            }
        }

        public string YHB
        {
            get
            {
                string _path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), TDH.I(1068));
                if (File.Exists(_path))
                {
                    // Traces the path that was found, or a fixed message when the file is missing.
                    Trace.WriteLine(UDH.I(TDH.I(1119), _path));
                    return _path;
                }
                Trace.WriteLine(TDH.I(1178));
                return string.Empty;
            }
        }

        public string ZHB
        {
            get { return GetExistingFilePath(TDH.I(1235)); }
        }

        public string BE
        {
            get { return _DisplayName; }
        }

        public long GAB
        {
            // Every backup folder reports the same id of -1.
            get { return -1L; }
        }

        public string OS
        {
            get { return SG; }
        }

        public DateTime HZ
        {
            get { return _LastBackupDate; }
            set { _LastBackupDate = value; }
        }

        /// <summary>
        /// The mediator is created lazily on first access and then reused until GF disposes it.
        /// </summary>
        public CBI PS
        {
            get
            {
                if (_Device == null)
                {
                    _Device = new BackupDeviceMediator(this, false);
                }
                return _Device;
            }
        }

        public bool QS
        {
            get { return _IsEncrypted; }
        }

        /// <summary>
        /// Clearing the field after disposal makes a later PS access create a fresh mediator.
        /// </summary>
        public override void GF()
        {
            if (_Device != null)
            {
                _Device.Dispose();
                _Device = null;
            }
            base.GF();
        }

        /// <summary>
        /// Finds the stored file that belongs to a path of the device.
        /// </summary>
        /// <returns>The file path, string.Empty if the path is not in the index, null if no file exists.</returns>
        public string FindFile(string devicePath)
        {
            // An exact match on the built key is tried first, and a device path with no index
            // entry returns string.Empty.
            string _key = UDH.I(TDH.I(1316), devicePath);
            MAF _entry = Files.Find(f => PEH.I(f.AB, _key));
            if (_entry == null)
            {
                return string.Empty;
            }
            // An entry without a stored name falls back to two substring searches, returning the
            // first candidate whose file exists on disk.
            if (string.IsNullOrEmpty(_entry.I))
            {
                string _partKey = UDH.I(TDH.I(1329), devicePath);
                foreach (MAF _candidate in Files.FindAll(f => f.AB.Contains(_partKey)))
                {
                    if (!string.IsNullOrEmpty(_candidate.I))
                    {
                        string _candidatePath = GetFilePath(_candidate.I);
                        if (File.Exists(_candidatePath))
                        {
                            return _candidatePath;
                        }
                    }
                }
                string _otherKey = UDH.I(TDH.I(1390), devicePath);
                foreach (MAF _candidate in Files.FindAll(f => f.AB.Contains(_otherKey)))
                {
                    if (!string.IsNullOrEmpty(_candidate.I))
                    {
                        string _candidatePath = GetFilePath(_candidate.I);
                        if (File.Exists(_candidatePath))
                        {
                            return _candidatePath;
                        }
                    }
                }
            }
            // Reached also when the fallbacks find nothing. With an empty name the path is left
            // empty, which File.Exists reports as missing.
            string _filePath = string.IsNullOrEmpty(_entry.I) ? string.Empty : GetFilePath(_entry.I);
            if (File.Exists(_filePath))
            {
                return _filePath;
            }
            // Null here, in contrast to string.Empty, means the path is indexed but no stored file
            // was found.
            Trace.WriteLine(UDH.I(TDH.I(1451), devicePath));
            return null;
        }
    }
}
