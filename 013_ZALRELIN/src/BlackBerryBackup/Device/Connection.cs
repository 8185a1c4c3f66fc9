using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Threading;
using System.IO;
using System.Xml;
using Microsoft.Win32;
using DORLAVIO.Tar;

namespace BlackBerryBackup.Device
{
    #region Base Device
    public class VersionTwoBack : HNK, IBBBackupFileInfo, XVH, LJL, OJL, JJL, KJL, MJL
	{
		private TZB _wallet;
		private string _backupVersion;
		private bool _hasWallet;
		private Timer _disposeTimer;
		private string _BackupName;
		private VersionKind _ReadKind;
		private string _BlackBerryId;
		private string _DevicePin;
		#region Constructor
		public VersionTwoBack(string Path, string BBID, string PIN, string BackupVersion)
		: base(Path)
		{
			BlackBerryId = BBID;
			DevicePin = PIN;
			_backupVersion = BackupVersion;
            
            // Set BackupKind
            Version V = new Version(BackupVersion);
            // Only Minor and Build are read, and Major is ignored. "1.1.5" and "1.2.0" give V10_2_0,
            // "1.2.1" gives V10_2_1 and "1.3.0" gives V10_3_0. Anything else gives V10_3_1, such as
            // "1.2.2", "1.4.0" or a two-part "1.2" (its Build is -1). A null or unparsable string
            // makes the Version constructor throw, so no object is built.
            if ((V.Minor < 2) || ((V.Minor == 2) && (V.Build == 0)))
            {
                ReadKind = VersionKind.V10_2_0;
            }
            else if (V.Minor == 2 && V.Build == 1)
            {
                ReadKind = VersionKind.V10_2_1;
            }
            else if (V.Minor == 3 && V.Build == 0)
            {
                ReadKind = VersionKind.V10_3_0;
            }
            else
            {
                ReadKind = VersionKind.V10_3_1;
            }
        }

        /// <summary>
        /// Gets the kind of this Back
        /// </summary>
        public VersionKind ReadKind
        {
            get { return _ReadKind; }
            private set { _ReadKind = value; }
        }
		#endregion
		
        #region VersionTwoBack Implementation
        public string NHB
        {
            get { return _BackupName; }
            internal set { _BackupName = value; }
        }
        #endregion

		#region BBDevice Implementation

		/// <summary>
		/// Original Full File Path
		/// </summary>
		public string OS
		{
			get { return base.I.FullName; }
		}
        /// <summary>
        /// Permanently deletes the backup file
        /// </summary>
        public void GF()
        {
            // File.Delete does not throw for a missing file, so reaching the catch means the file
            // exists but could not be removed. A timer then retries after 2 s and every second
            // after that.
            try
            {
                File.Delete(base.I.FullName);
            }
            catch
            {
                _disposeTimer = new Timer(RetryDelete, null, 2000, 1000);
            }
        }
        /// <summary>
        /// Gets the wallet for this Device Backup
        /// </summary>
        public CBI PS
		{
			get
			{
				if (_wallet == null)
				{
					// The wallet is created on first access and the same instance is returned
					// after that.
					_wallet = new TZB(this);
				}
				return _wallet;
			}
		}

        /// <summary>
        /// Gets whether this is an incremental Backup or not
        /// </summary>
        public bool QS
        {
            get { return false; }
        }
        /// <summary>
        /// Gets whether or not this Back can contain a Wallet
        /// </summary>
        public bool IsBB10Packet
        {
            get { return true; }
        }
		#endregion

        /// <summary>
        /// Property to Get and Set the BlackBerry ID
        /// </summary>
        public string BlackBerryId
		{
			get { return _BlackBerryId; }
			internal set { _BlackBerryId = value; }
		}
		/// <summary>
		/// Property to Get and Set the Device PIN
		/// </summary>
		public string DevicePin
		{
			get { return _DevicePin; }
			private set { _DevicePin = value; }
		}

		/// <summary>
		/// Property to Get the Backup Version
		/// </summary>
		public string OBB
		{
			get { return _backupVersion; }
		}
		
		public bool Decompressed
		{
			get { return _hasWallet; }
			internal set { _hasWallet = value; }
		}
        /// <summary>
        /// Gets the length of the backup file.
        /// </summary>
        public long PackageSize { get { return base.I.Length; } }
        #region Private and Internal Methods

		private void RetryDelete(Object o)
		{
			// Each tick deletes the file if it is still there. The timer is disposed only on a
			// later tick that finds it gone. Errors are swallowed, so ticks keep coming while the
			// file stays locked.
			lock(_disposeTimer)
			{
				try
				{
					if(File.Exists(base.I.FullName))
						File.Delete(base.I.FullName);
					else
						_disposeTimer.Dispose();
				}
				catch
				{
					return;
				}
			}
		}
        #endregion
    }
    #endregion


    /// <summary>
    /// Class to Read Info Out of Assembly Hint Attributes
    /// </summary>
    internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}

    /// <summary>
    /// Lazy Loader for BlackBerry Smartphone Backups
    /// </summary>
    public class VersionTwo
    {
        private static VersionTwo _instance;
        internal List<IBBBackupFileInfo> _backups;
        private ZGK _state;

        private VersionTwo()
        {
        }

        public static VersionTwo Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new VersionTwo();
                return _instance;
            }
        }
        /// <summary>
        /// This Method returns a Task that searches for Manual and Automatic Backups
        /// </summary>
        /// <param name="T4">An event to Subscribe to get notified when the Task is completed</param>
        /// <param name="objUserData">Whatever object you want to get back in your completed event handler</param>
        /// <returns></returns>
        public IDeviceTask Refresh(ZALRELIN.Device.SyncCompletedHandler T4, object objUserData)
        {
            // _instance is this object, because the private constructor is only called from
            // Instance. The task starts before it is returned.
            RefreshBackupAndAutomaticLocations task = new RefreshBackupAndAutomaticLocations(_instance, T4, objUserData);
            //Start the task immediately
            bool bOK = task.IB();
            return task;
        }
        public IDeviceTask Modify(string BackupPath, IBBBackupFileInfo backup, EventHandler readState, ZALRELIN.Device.SyncCompletedHandler completed, object userData)
        {
            DoStuff task = new DoStuff(backup, BackupPath, readState, completed, userData);
            task.IB();
            return task;
        }
        /// <summary>
        /// This Method Returns a task for opening a Backup file into a folder.
        /// </summary>
        /// <param name="backup">A Backup object</param>
        /// <param name="folder">The target folder</param>
        /// <param name="completed">SyncCompletedHandler</param>
        /// <param name="userData">Whatever Object Will be returned to the completion handler</param>
        /// <returns></returns>
        public IDeviceTask Open(IBBBackupFileInfo backup, string folder, ZALRELIN.Device.SyncCompletedHandler completed, object userData)
        {
            OpenBack task = new OpenBack(backup, folder, completed, userData);
            bool bOK = task.IB();
            return task;
        }
        /// <summary>
        /// Returns the Back object located on the given file path.
        /// </summary>
        /// <param name="fileName">Full File Path to the Back object being referenced</param>
        /// <returns></returns>
        public IBBBackupFileInfo Load(string fileName)
        {
            //we only want it to check the extension
            if (!Path.GetExtension(fileName).ToLower().Contains(LFC.I(1)))
                return null;
            //Does the file exist?
            if (!File.Exists(fileName))
                return null;
            //we're good. 
            IBBBackupFileInfo currentBackup = MFC.I;
            // By here the file exists and its lowercased extension contains LFC.I(1). That is a
            // substring test, not equality. Type 1 is built by DecryptHelper.ParseBB10Packet and type 2 as BackupFileInfo.
            int nType = DecryptHelper.IsBlackBerry10(fileName);
            if (nType == 1)
                currentBackup = DecryptHelper.ParseBB10Packet(fileName);
            else if (nType == 2)
                currentBackup = new BackupFileInfo(fileName);
            // There is no duplicate check, so loading one path twice lists it twice. _backups is
            // created here if no refresh has run yet.
            if (currentBackup != null)
            {
                if (_backups == null)
                    _backups = new List<IBBBackupFileInfo>();
                _backups.Add(currentBackup);
            }
            return currentBackup;

        }

        /// <summary>
        /// Returns an array of the currently loaded backups
        /// </summary>
        public IBBBackupFileInfo[] Backups
        {
            // ToArray returns a snapshot, and changes to it do not reach the list. This throws
            // before any refresh has created _backups.
            get { return _backups.ToArray(); }
        }

        public ZGK State
        {
            get { return _state; }
            internal set { _state = value; }
        }
    }
    
    /// <summary>
    /// This Object Handles the Task of Finding All BlackBerry Backups and Automatic Backups
    /// </summary>
    internal class RefreshBackupAndAutomaticLocations : ITK
    {
        private VersionTwo _Provider;
        private List<string> _AlreadyScanned;


        public RefreshBackupAndAutomaticLocations(VersionTwo Provider, ZALRELIN.Device.SyncCompletedHandler completed, object objUserData)
            : base(completed, objUserData)
        {
            _Provider = Provider;
            _AlreadyScanned = new List<string>();
        }
        protected override bool I(object state)
        {
            Trace.WriteLine(LFC.I(237));
            _Provider.State = ZGK.Refreshing;
            // The first refresh creates the list. Later refreshes keep only entries whose Decompressed is
            // true, and every other entry is found again by the scans.
            if (_Provider._backups == null)
            {
                _Provider._backups = new List<IBBBackupFileInfo>();
            }
            else
            {
                // The loop walks from the end so that removing an entry never shifts entries not
                // yet visited. Kept paths are inserted at the front, so _AlreadyScanned ends in
                // the same order as the kept _backups. For [A kept, B dropped, C kept] the lists
                // become [A, C] and [A.OS, C.OS].
                int max = _Provider._backups.Count;
                for (int i = max - 1; i >= 0; i--)
                {
                    IBBBackupFileInfo _BBBack = _Provider._backups[i];
                    if (_BBBack.Decompressed)
                    {
                        _AlreadyScanned.Insert(0, ((XVH)_BBBack).OS);
                    }
                    else
                    {
                        _Provider._backups.Remove(_BBBack);
                    }
                }
            }
            this.ScanDesktopSoftwareLocation();
            //Lets look the typical location
            ScanDocumentsLocation();
            // Each scan returns early when RB is set. The state then ends as IsCanceled, and
            // otherwise as Completed.
            if (base.RB)
            {
                _Provider.State = ZGK.IsCanceled;
            }
            else
            {
                _Provider.State = ZGK.Completed;
            }
            Trace.WriteLine(LFC.I(306));
            Trace.Flush();
            return true;
        }

        private void AddBackup(IBBBackupFileInfo backup)
		{
			if(backup != null)
			{
                // The index found in _AlreadyScanned is used directly as an index into _backups.
                // Both lists must therefore hold the same paths in the same order.
                int i = _AlreadyScanned.IndexOf(((XVH)backup).OS);
				if(i<0)
				{
                    // A new path is appended to both lists together, keeping their positions
                    // matched.
                    _AlreadyScanned.Add(((XVH)backup).OS);
                    _Provider._backups.Add(backup);
				}
				else
				{
                    // A path already listed keeps its existing object. The newly built one is
                    // dropped, and the existing entry moves to the end of _backups.
                    backup = _Provider._backups[i];
                    _Provider._backups.RemoveAt(i);
                    _Provider._backups.Add(backup);
				}
			}
		}
        public override void AB()
        {
            base.AB();
        }
        private static string CleanPath(string P1)
		{
            // Chars below 16 (U+0000 to U+000F) are dropped anywhere in the string and the ends
            // are trimmed. Chars 16 to 31 are kept. "C:\Backups" followed by a NUL becomes
            // "C:\Backups".
            StringBuilder strout = new StringBuilder(P1.Length);
            for (int i = 0; i < P1.Length; i++)
            {
                int n = P1[i];

                if (n >= 16)
                {
                    strout.Append(P1[i]);
                }
            }
            return strout.ToString().Trim();
		}
		/// <summary>
		/// Scans the folder configured for the desktop software and the default backup folder.
		/// </summary>
		public void ScanDesktopSoftwareLocation() 
	    {
            if (base.RB) return;
            string path = string.Empty;
            if (!SOK.BB)
            {
                CFC.I(out path);
            }
            else
            {
                string pp_key = LFC.I(371); ;
                // A missing key leaves path empty. GetValue falls back to an empty string when the
                // value is absent.
                RegistryKey key = Registry.CurrentUser.OpenSubKey(pp_key);
                if (key != null)
                    path = key.GetValue(LFC.I(476), string.Empty).ToString();
            }
            if(!string.IsNullOrEmpty(path))
            {
                // Cleaning happens before the existence check, so that check sees the cleaned
                // value.
                path = CleanPath(path);
                if (Directory.Exists(path))
                {
                    ScanFolder(path);
                }
            }
            if (GMK.Z != null)
            {
                if (!string.IsNullOrEmpty(GMK.Z.AB.DB))
                {
                    // The default folder is scanned only when TFC.I(path, ...) holds. path may
                    // still be empty here; otherwise it is the cleaned value.
                    if (TFC.I(path, GMK.Z.AB.DB))
                    {
                        string defaultPath = GMK.Z.AB.DB;
                        ScanFolder(defaultPath);
                    }
                }
            }
	    }

        private void ScanDocumentsLocation()
        {
            if (base.RB) return;
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), LFC.I(493));
            if (Directory.Exists(path))
            {
                ScanFolder(path);
                // Only the direct subfolders are scanned, because GetDirectories is not recursive.
                string[] directories = Directory.GetDirectories(path);
                foreach (string d1 in directories)
                {
                    ScanFolder(d1);
                }
            }
            // This runs even when the documents folder is missing. The path is passed so that
            // folders under it are not scanned a second time.
            ScanConfigFileLocation(path);
        }

		private void ScanConfigFileLocation(string P1)
		{
            if (base.RB) return;
            try
            {
                string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), LFC.I(514));
                string configOne = Path.Combine(path, LFC.I(595));
                if (!File.Exists(configOne))
                {
                    configOne = Path.Combine(path, LFC.I(626));
                }
                if (File.Exists(configOne))
                {
                    XmlDocument doc = new XmlDocument();
                    // No external DTDs or entities are resolved while loading.
                    doc.XmlResolver = null;
                    doc.Load(configOne);
                    foreach (XmlNode directiveNode in doc.ChildNodes)
                    {
                        if (directiveNode.Name.Equals(LFC.I(671)))
                        {
                            foreach (XmlNode logNode in directiveNode.ChildNodes)
                            {
                                if (logNode.Name.Equals(LFC.I(698)))
                                {
                                    // A missing attribute makes Attributes[...] null and .Value
                                    // throw. The catch below traces the message and the scan ends.
                                    if (logNode.Attributes[LFC.I(739)].Value.Equals(LFC.I(748)))
                                    {
                                        foreach (XmlNode logNode2 in logNode.ChildNodes)
                                        {
                                            if (logNode2.Name.Equals(LFC.I(698)))
                                            {
                                                if (logNode2.Attributes[LFC.I(739)].Value.Equals(LFC.I(757)))
                                                {
                                                    foreach (XmlNode logFileNode in logNode2.ChildNodes)
                                                    {
                                                        if (logFileNode.Name.Equals(LFC.I(671)))
                                                        {
                                                            if (logFileNode.Attributes[LFC.I(739)].Value.Equals(LFC.I(794)))
                                                            {
                                                                string fromPath = logFileNode.Attributes[LFC.I(835)].Value;
                                                                if (Directory.Exists(fromPath))
                                                                {
                                                                    // This is a substring test. Any folder whose path
                                                                    // contains P1 is skipped, since
                                                                    // ScanDocumentsLocation covers those folders when
                                                                    // they exist.
                                                                    if(!fromPath.Contains(P1))
                                                                        ScanFolder(fromPath);
                                                                }
                                                                // The first matching node ends the scan even when
                                                                // its folder does not exist.
                                                                return;
                                                            }

                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch(Exception E)
            {
                Trace.WriteLine(NFC.I(LFC.I(846), E.Message));
            }
		}
		private void ScanFolder(string P1)
		{
            if (base.RB) return;
            if (Directory.Exists(P1))
            {
                // The search is not recursive. Names must also end with LFC.I(934) after
                // lowercasing, which narrows the pattern match regardless of case.
                string[] files = Directory.GetFiles(P1, LFC.I(923));
                if (files.Length > 0)
                {
                    foreach (string s1 in files)
                    {
                        if (s1.ToLower().EndsWith(LFC.I(934)))
                        {

                            int nType = DecryptHelper.IsBlackBerry10(s1);
                            if (nType == 1)
                            {
                                AddBackup(DecryptHelper.ParseBB10Packet(s1));
                            }
                            else if (nType == 2)
                            {
                                BackupFileInfo bb = new BackupFileInfo(s1);
                                AddBackup((IBBBackupFileInfo)bb);
                            }
                        }
                    }
                }
            }
		}
	}

    /// <summary>
    /// Static helpers for files, folders and drives.
    /// </summary>
    public class FilesystemInfo
    {
        /// <summary>
        /// Creates a new instance of FilesystemInfo
        /// </summary>

        public FilesystemInfo() { }

        /// <summary>
        /// Name of the temporary folder on the host drive
        /// </summary>
        public static string TemporaryFolderName = LFC.I(1174);

        /// <summary>
        /// Contour the filesystem to find a file;
        /// Returns the full file path if found-otherwise an empty string
        /// </summary>
        /// <param name="K1">Root Folder to Search. A second folder beside it is searched as well</param>
        /// <param name="OS2">File name to find</param>
        /// <returns>Empty string if file was not found OR the full file path to the found file</returns>
        public static string FindFile(string K1, string OS2)
	    {
            // K1 and all its subfolders are searched first, and a renamed copy is placed in K1
            // itself. If nothing is found, a folder named LFC.I(946) beside K1 is searched, and
            // copies go beside the match. A missing folder makes GetFiles throw
            // DirectoryNotFoundException. A root K1 has no parent, so Path.Combine throws.
            DirectoryInfo dirInfo = new DirectoryInfo(K1);
            FileInfo[] files = dirInfo.GetFiles(LFC.I(943), SearchOption.AllDirectories);
            string ret = FindFile(files, K1, OS2);
            if (string.IsNullOrEmpty(ret))
            {
                string searchPath = Path.Combine(Path.GetDirectoryName(K1), LFC.I(946));
                List<FileInfo> finfo = new List<FileInfo>();
                DirectoryInfo sInfo = new DirectoryInfo(searchPath);
                finfo.AddRange(sInfo.GetFiles(LFC.I(943), SearchOption.AllDirectories));
                ret = FindFile(finfo.ToArray(), string.Empty, OS2);
            }
            return ret;
        }
        /// <summary>
        /// Looks through a list of files to find a file;
        /// Returns the full file path if found-otherwise an empty string
        /// </summary>
        /// <param name="K1">Files to Search</param>
        /// <param name="d1">Folder to copy a renamed file to</param>
        /// <param name="OS">File name to find</param>
        /// <returns>Empty string if file was not found OR the full file path to the found file</returns>
        private static string FindFile(FileInfo[] K1, string d1, string OS)
        {
            foreach (FileInfo fi in K1)
            {
                string sTmp = ConvertToUnicode(fi.Name);
                // Only the first file whose converted name equals OS is used. When TFC.I holds for
                // the converted and stored names, the file is copied under the converted name,
                // overwriting any file already there, and the copy's path is returned. Otherwise
                // the original path is returned.
                if (sTmp.Equals(OS))
                {
                    if (TFC.I(sTmp, fi.Name))
                    {
                        if (string.IsNullOrEmpty(d1))
                            d1 = Path.GetDirectoryName(fi.FullName);
                        string newPath = Path.Combine(d1, sTmp);
                        File.Copy(fi.FullName, newPath, true);
                        return newPath;
                    }
                    return fi.FullName;
                }
            }
            return string.Empty;
        }
		/// <summary>
		/// Converts a string of Binary 8 bit to 16 bit
		/// </summary>
		/// <param name="OS1">8 Bit Binary String, seen as double byte</param>
		/// <returns>16 Bit Binary String such as an .NET default string(unicode)</returns>
		public static string ConvertToUnicode(string OS1)
		{
			// Code page 28591 (ISO-8859-1) turns each char from U+0000 to U+00FF into the single
			// byte of the same value, and those bytes are then decoded as UTF-8. This turns a name
			// whose UTF-8 bytes were held one byte per char back into text, so "Ã©" (bytes C3 A9)
			// becomes "é". ASCII passes through unchanged. Chars above U+00FF encode as '?', and
			// byte runs that are not valid UTF-8 decode to U+FFFD.
			Encoding defaultEnc = Encoding.GetEncoding(28591);
			byte[] buf = defaultEnc.GetBytes(OS1);
			Encoding newEnc = Encoding.UTF8;
			return newEnc.GetString(buf);
		}
        /// <summary>
        /// An Abstraction method to create a temporary folder on the root drive.
        /// </summary>
        /// <param name="OS1">Not used</param>
        /// <param name="RD">True if the folder should be hidden</param>
        /// <returns>The actual full path of the Temp Folder.</returns>
        public static string CreateTempFolder(string OS1, bool RD)
        {
            // OS1 is not read. MakeHidden acts on the shared parent, not on the timestamped
            // folder, and only when the parent already exists. The call that first creates the
            // parent therefore leaves it visible.
            string hostDrive = GetHostDrive();
            string tempFolder = Path.Combine(hostDrive, TemporaryFolderName);
            if (RD)
            {
                MakeHidden(tempFolder);
            }
            // Make and replace seperator characters
            tempFolder = Path.Combine(tempFolder, NFC.I(DateTime.Now.ToString(LFC.I(965)), LFC.I(982)));
            // The separator swap covers the whole combined path, and its direction depends on
            // SOK.BB.
            if (!SOK.BB)
            {
                tempFolder= tempFolder.Replace(LFC.I(987), LFC.I(990));
            }
            else
            {
                tempFolder = tempFolder.Replace(LFC.I(990), LFC.I(987));
            }

            // Calls made within the same timestamp return the same existing folder.
            if (!Directory.Exists(tempFolder))
            {
                DirectoryInfo folder = Directory.CreateDirectory(tempFolder);
            }
            return tempFolder;
        }

        public static void MakeHidden(string OS1)
        {
            // A missing folder or a failed attribute change is ignored silently. Hidden is only
            // added, and the other attributes are kept.
            if (!Directory.Exists(OS1)) return;
            try
            {
                DirectoryInfo folder = new DirectoryInfo(OS1);
                if ((folder.Attributes & FileAttributes.Hidden) == 0)
                {
                    folder.Attributes |= FileAttributes.Hidden;
                }
            }
            catch { }
        }
        /// <summary>
        /// Gets the host drive for this OS.
        /// </summary>
        public static string GetHostDrive()
        {
            string sHostDrive = string.Empty;
            if (!SOK.BB)
            {
                sHostDrive = GMK.Z;
            }
            else
            {
                // The root of the system directory, such as "C:\", includes the trailing
                // separator.
                DirectoryInfo di = new DirectoryInfo(Environment.SystemDirectory);
                sHostDrive = di.Root.Name;
            }
            return sHostDrive;
        }
        /// <summary>
        /// Gets the folder used to store User Information 
        /// </summary>
        /// <returns></returns>
        private static string GetUserDataFolder()
        {
            string retFolder = string.Empty;
            try
            {
                string perData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                // Registry.GetValue returns perData when the value is missing and null when the
                // key is missing. Any exception yields an empty string.
                retFolder = UFC.I(Registry.GetValue(LFC.I(993), LFC.I(1159), perData));
            }
            catch
            {
            }
            return retFolder;
        }

		/// <summary>
		/// Checks if the Disk holding OS1 has enough free space to store PAB bytes
		/// </summary>
		/// <param name="OS1">File Name</param>
		/// <param name="PAB">File Length</param>
		/// <returns></returns>
		public static bool HasFreeSpace(string OS1, long PAB)
		{
			// Path.GetPathRoot gives an empty string for a relative path, and DriveInfo rejects
			// that with an ArgumentException. It rejects a UNC root the same way.
			string drv = Path.GetPathRoot(OS1);
			DriveInfo info = new DriveInfo(drv);
			// 52428800 bytes is 50 × 1024 × 1024, held back as a reserve, and the test is strict.
			// With 1,000,000,000 bytes free the limit is 947,571,200, so a length of 947,571,199
			// passes and 947,571,200 fails.
			if((info.AvailableFreeSpace - 52428800/*lets leave the free space on the drive by a little*/) > PAB)
				return true;
			return false;
		}
	}

    /// <summary>
    /// Task that processes a Backup into the given folder.
    /// </summary>
    internal class DoStuff : ITK
    {
        private VersionTwoBack _backup;
        private string _TempFolder;
        private DecryptHelper bcReader;
        private EventHandler _BBReadState;
        public DoStuff(IBBBackupFileInfo D, string folder, EventHandler RD, ZALRELIN.Device.SyncCompletedHandler completed, object OS)
            : base(completed, OS)
        {
            // Only VersionTwoBack backups are accepted. Any other IBBBackupFileInfo, such as a BackupFileInfo from
            // ScanFolder, throws InvalidCastException when the task is created.
            _backup = (VersionTwoBack)D;
            _TempFolder = folder;
            _BBReadState = RD;
        }
        protected override bool I(object state)
        {
            bool bOK = false;
            Trace.WriteLine(NFC.I(LFC.I(8), _backup.OS));
            bcReader = new DecryptHelper();
            string fn_NewLocation = string.Empty;
            int err = bcReader.DoDecrypt(_backup, _TempFolder, ref fn_NewLocation, _BBReadState);
            bOK = (err == 0);
            Trace.WriteLine(LFC.I(101));
            Trace.Flush();
            // The result path and error code are stored even on failure. Because of the &&
            // short-circuit, base.I runs only when err is 0.
            base.DB = fn_NewLocation;
            base.RC = err;
            return bOK && base.I(state);
        }
        public override void AB()
        {
            if (bcReader != null)
            {
                bcReader.CancelDecrypt();
            }
            base.AB();
        }
    }
    
    /// <summary>
    /// Task that opens a Backup into the given folder.
    /// </summary>
    internal class OpenBack : ITK
    {
        private VersionTwoBack _backup;
        private string _TempFolder;
        private DecryptHelper bcReader;
        public OpenBack(IBBBackupFileInfo d, string fn, ZALRELIN.Device.SyncCompletedHandler p4, object PO)
            : base(p4, PO)
        {
            // Same cast rule as DoStuff: any other IBBBackupFileInfo throws here.
            _backup = (VersionTwoBack)d;
            _TempFolder = fn;
        }
        protected override bool I(object state)
        {
            bool bOK = false;
            Trace.WriteLine(NFC.I(LFC.I(146), _backup.OS));
            bcReader = new DecryptHelper();
            int ret = bcReader.DoDecrypt(_backup, _TempFolder);
            if (ret == 0)
            {
                bOK = true;
            }
            else
            {
                // Unlike DoStuff, RC is set only on failure and no result path is stored.
                base.RC = ret;
            }
            Trace.WriteLine(LFC.I(101));
            Trace.Flush();
            return bOK && base.I(state);
        }
        public override void AB()
        {
            if (bcReader != null)
            {
                bcReader.CancelDecrypt();
            }
            base.AB();
        }
    }

    /// <summary>
    /// Class for read/write to files in ".tar" format
    /// </summary>
    public partial class TarArchive : IDisposable
    {
        private bool _keepOldFiles;
        private bool _AsciiTranslate;
        private int _userIdentification;
        private int _groupIdentification;
        private string _rootPath;
        private string _pathPrefix;
        private bool _setIdentification;
        private QZB _IsInput;
        private RZB _IsOutput;
        private bool _IsDisposed;
        private string _userName = string.Empty;
        private string _groupName = string.Empty;

        #region Events

        /// <summary>
        /// Announces sucessful completion of an entry
        /// </summary>
        public event JZB ReadEntryEvent;

        protected virtual void OnReadEntry( MZB T4, string D )
        {
            if ( ReadEntryEvent != null )
            {
                ReadEntryEvent( this, T4, D );
            }
        }

        #endregion

        #region Static factory methods

        /// <summary>
        /// The InputStream based methods create a TarIntputStream to read the input tar Archive
        /// </summary>
        /// <param name="T4">InputStream is the source of the Archive</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>returns a TarArchive for a tar input stream</returns>
        public static TarArchive CreateInputTarArchive(Stream T4)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1185));

            return CreateInputTarArchive(T4, TarBuffer.DefaultBlockFactor);
        }

        /// <summary>
        /// The InputStream based methods create a TarIntputStream to read the input tar Archive
        /// </summary>
        /// <param name="T4">InputStream is the source of the Archive</param>
        /// <param name="OS1">The Block Factor for the Archive</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>returns a TarArchive for a tar input stream</returns>
        public static TarArchive CreateInputTarArchive(Stream T4, int OS1)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1185));

            // The block factor is passed through unchecked here. A null stream was already
            // rejected above.
            return new TarArchive(new QZB(T4, OS1));
        }

        /// <summary>
        /// The OutputStream based methods create a TarOutputStream to write to the tar Archive
        /// The names of the various output methods are self-explanatory
        /// </summary>
        /// <param name="T4">outputStream is the destination for the archive</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>returns a TarArchive for a tar output stream</returns>
        public static TarArchive CreateOutputTarArchive(Stream T4)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1208));

            return CreateOutputTarArchive(T4, TarBuffer.DefaultBlockFactor);
        }

        /// <summary>
        /// The OutputStream based methods create a TarOutputStream to write to the tar Archive
        /// The names of the various output methods are self-explanatory
        /// </summary>
        /// <param name="T4">is the destination for the archive</param>
        /// <param name="OS1">The Block Factor for the Archive</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>returns a TarArchive for a tar output stream</returns>
        public static TarArchive CreateOutputTarArchive(Stream T4, int OS1)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1208));

            return new TarArchive(new RZB(T4, OS1));
        }
        #endregion

        #region Ctor

        /// <summary>
        /// Constructor for a TarArchive
        /// </summary>
        protected TarArchive() // no public constructor
        {
            
        }

        /// <summary>
        /// Constructor for a TarArchive reading from a tar input stream
        /// </summary>
        protected TarArchive(QZB T4)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1507));
            _IsInput = T4;
        }

        /// <summary>
        /// Constructor for a TarArchive writing to a tar output stream
        /// </summary>
        protected TarArchive(RZB T4)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1507));
            _IsOutput = T4;
        }
        #endregion

        /// <summary>
        /// Sets whether existing files are kept
        /// </summary>
        /// <param name="T4">Keep existing files?</param>
        public void SetKeepOldFiles(bool T4)
        {
            if(_IsDisposed)
			    throw new ObjectDisposedException(LFC.I(1233));
            _keepOldFiles = T4;
        }

		/// <summary>
		/// Gets or sets a value indicating whether to write ASCII file or whether to use platform default encoding
		/// </summary>
		public bool AsciiTranslate
		{
			get{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
				return _AsciiTranslate;
			}
			set{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
				_AsciiTranslate = value;
			}		
		}

		/// <summary>
		/// Ouptut entries always stored in ascii?
		/// </summary>
		/// <param name="T4">Converting?</param>
		[Obsolete("Use the AsciiTranslate property")]
		public void SetAsciiTranslation(bool T4)
		{
			if(_IsDisposed)
				throw new ObjectDisposedException( LFC.I(1233));
			_AsciiTranslate = T4;
		}

        /// <summary>
        /// Gets or sets the path prefix
        /// </summary>
        public string PathPrefix
        {
            get
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(LFC.I(1233));
                return _pathPrefix;
            }
            set
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(LFC.I(1233));
                _pathPrefix = value;
            }
        }

        /// <summary>
        /// Gets or sets the root path
        /// </summary>
        public string RootPath
        {
            get
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(LFC.I(1233));
                return _rootPath;
            }
            set
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(LFC.I(1233));
                _rootPath = value;
            }
        }
		/// <summary>
		/// Sets the user and group information
		/// </summary>
		public void SetUserInfo(int T1, string d1, int OS1, string P3) 
		{
			if(_IsDisposed)
				throw new ObjectDisposedException( LFC.I(1233));
			_userIdentification = T1;
			_userName = d1;
			_groupIdentification = OS1;
			_groupName = P3;
			_setIdentification = true;
		}

        /// <summary>
        /// Property Bool to determine if the user information was set.
        /// </summary>
        public bool ApplyUserInfoOverrides
        {
            get
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(LFC.I(1233));
                return _setIdentification;
            }
            set
            {
                if (_IsDisposed)
                    throw new ObjectDisposedException(LFC.I(1233));
                _setIdentification = value;
            }
        }
		/// <summary>
		/// Gets the user id
		/// </summary>
		public int UserId
		{
			get
			{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
				return _userIdentification;
			}
		}

		/// <summary>
		/// Gets the user name
		/// </summary>
		public string UserName
		{
			get
			{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
				return _userName;
			}
		}

		/// <summary>
		/// Gets the group id
		/// </summary>
		public int GroupId
		{
			get
			{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
				return _groupIdentification;
			}
		}

		/// <summary>
		/// Returns the Groupname for this archive
		/// </summary>
		public string GroupName
		{
			get
			{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
				return _groupName;
			}
		}
		/// <summary>
		/// Gets the record size of the archive
		/// </summary>
		public int RecordSize
		{
			get
			{
				if(_IsDisposed)
					throw new ObjectDisposedException( LFC.I(1233));
                // The input stream wins over the output stream. An archive with neither reports
                // DefaultRecordSize, 10240.
                if (_IsInput != null)
                    return _IsInput.I;
                if (_IsOutput != null)
                    return _IsOutput.I;
                else
                    return TarBuffer.DefaultRecordSize;
			}
		}

        /// <summary>
        /// Old Writer Compatibility.
        /// </summary>
        [Obsolete("Use Close instead")]
        public void CloseArchive()
        {
            Close();
        }
        /// <summary>
        /// Reads all entries in this archive.
        /// </summary>
        public void ListContents()
        {
            if (_IsDisposed)
                throw new ObjectDisposedException(LFC.I(1233));
            while (true)
            {
                // This needs an archive made for input; on one made for output _IsInput is null
                // and this throws. Reading stops at the first null entry.
                MZB T4 = _IsInput.pt();
                if (T4 == null)
                    break;
                OnReadEntry(T4, YFC.I);
            }
        }

        /// <summary>
        /// Extracts all entries in this archive to the given folder.
        /// </summary>
        public void ExtractContents(string OS)
        {
            if (_IsDisposed)
                throw new ObjectDisposedException(LFC.I(1233));
            while (true)
            {
                // Same input-only rule as ListContents. Each entry goes to CB with the target
                // folder.
                MZB D = _IsInput.pt();
                if (D == null)
                    break;
                CB(OS, D);
            }
        }

        /// <summary>
        /// Writes an entry to the archive. 
        /// </summary>
        /// <param name="T4">The entry to write</param>
        /// <param name="D">Recurse into the entry</param>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ObjectDisposedException"/>
        public void WriteEntry(MZB T4, bool D)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1416));
            if (_IsDisposed)
                throw new ObjectDisposedException(LFC.I(1233));
            try
            {
                // NZB.I and NZB.po are paired only when D is true. The finally block makes po run
                // even when DB throws.
                if(D)
                    NZB.I(T4.I, T4.Z, T4.Z, T4.AB);
                this.DB(T4, D);
            }
            finally
            {
                if(D)
                    NZB.po();
            }
        }
		/// <summary>
		/// Close an opened archive
		/// </summary>
		protected virtual void Dispose(bool T4)
        {
			#region if(!_IsDisposed)
            // _IsDisposed is set before the streams are closed, so a second Dispose does nothing
            // even if the first one threw. The finalizer passes false and never touches the
            // streams, which may already have been finalized.
            if(!_IsDisposed)
			{
                _IsDisposed = true;
				if (T4 == true)
                {
                    if(_IsOutput!=null)
					{
						_IsOutput.Flush();
						_IsOutput.Close();
					}
					if(_IsInput!=null)
					{
						_IsInput.Close();
					}
				}
			}
			#endregion
		}

        /// <summary>
        /// Permanently release the resources consumed by a TarArchive instance
        /// </summary>
        public virtual void Close()
        {
            Dispose(true);
            // Dispose(true) has released everything, so the finalizer is no longer needed.
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Finalize
        /// </summary>
        ~TarArchive()
        {
            Dispose(false);
        }
		/// <summary>
		/// Invoked by System.Dispose
		/// </summary>
		void IDisposable.Dispose()
		{
			Close();
		}
		/// <summary>
		/// Create the specified directory
		/// </summary>
		/// <param name="OS"></param>
		private static void EnsureDirectoryExists(string OS)
		{
			#region if(!Directory.Exists(outDir))
			if (!Directory.Exists(OS)) 
			{
				try 
				{
					DirectoryInfo di = Directory.CreateDirectory(OS);
				} 
				catch (Exception e) 
				{
					throw new TarException(XFC.I(LFC.I(1439), OS, LFC.I(1500), e.Message ), e);
				}
			} 
			#endregion
		}

        /// <summary>
        /// Check to see id this is a binary file
        /// </summary>
        /// <param name="OS"></param>
        /// <returns></returns>
        private static bool IsBinary(string OS)
        {
            using (FileStream fs = File.OpenRead(OS))
            {
                int nCount = Math.Min(4096, (int)fs.Length);
                byte[] buffer = WFC.I(nCount);
                int nLen = fs.Read(buffer, 0, nCount);
                for (int i = 0; i < nLen; i++)
                {
                    byte b = buffer[i];
                    // Any byte 0x00 to 0x07, 0x0E to 0x1F or 0xFF makes the file binary. Bytes
                    // 0x08 to 0x0D, which include tab, line feed and carriage return, count as
                    // text. Only the bytes one Read returns from the first 4096 are checked, and
                    // an empty file counts as text.
                    if (b < 0x08
                        || (b > 0x0D && b < 0x20)
                        || b == 255)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

	/// <summary>
	/// Encapsulates a block factor; specifically, block and record values.
	/// </summary>
    public class TarBuffer
	{
		/// <summary>
		/// Size of a block in bytes
		/// </summary>
		public const int BlockSize = 512;
		/// <summary>
		/// Default is 20 -> 20 * 512 = 10K Tar buffer (common system buffer size)
		/// </summary>
		public const int DefaultBlockFactor = 20;
		/// <summary>
		/// Default record size.  
		/// </summary>
		public const int DefaultRecordSize = 10240;

		private Stream _IsInput;
		private Stream _IsOutput;
		private byte[] recordBuffer;
		private int currBlkIdx;
		private int currRecIdx;
		private int BufferRecordSize = DefaultRecordSize;
		private int BufferBlockFactor = DefaultBlockFactor;

		/// <summary>
		/// Constructor for a new block factory instance.
		/// </summary>
		protected TarBuffer()
		{
		}

		#region Properties

		/// <summary>
		/// Record Size Raw (Returning "Size Of Entry * Block Factor" and int)
		/// </summary>
        public int RecordSize
		{
			get{
				return BufferRecordSize;
			}
		}

		/// <summary>
		/// Legacy code (Returning "Size Of Entry * Block Factor" and int)
		/// </summary>
		[Obsolete("Use RecordSize property instead")]
        public int GetRecordSize()
		{
			return BufferRecordSize;
		}

		/// <summary>
		/// Blocking factor-Buffer Record Size divided by Buffer Block Size
		/// </summary>
        public int BlockFactor
		{
            get
            {
                return BufferBlockFactor;
            }
		}
		/// <summary>
		/// Legacy code (Returning "Open Archive BlockFactor")
		/// </summary>
		[Obsolete("Use BlockFactor property instead")]
        public int GetBlockFactor()
		{
			return BufferBlockFactor;
		}

		#endregion

		/// <summary>
		/// Constructor for a TarBuffer on top of a Stream for Input.
		/// </summary>
		/// <param name="T4">The stream to Buffer.</param>
        /// <exception cref="ArgumentNullException"/>
        /// <returns>A TarBuffer for the provided stream, bockingFactor = 20</returns>
		public static TarBuffer CreateInputTarBuffer(Stream T4)
		{
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1185));
			return CreateInputTarBuffer( T4, DefaultBlockFactor);
		}

		/// <summary>
		/// Constructor for a TarBuffer on top of a Stream for Input.
		/// </summary>
		/// <param name="T4">The stream to Buffer.</param>
		/// <param name="OS">The number of blocks to buffer.</param>
        /// <returns>A TarBuffer for the provided stream, and blocking factor</returns>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public static TarBuffer CreateInputTarBuffer(Stream T4, int OS)
		{
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1185));
            // The block factor must be at least 1, and 0 or less throws before any buffer is
            // allocated.
            if (OS <= 0)
                throw new ArgumentOutOfRangeException(LFC.I(1520), LFC.I(1543));
			TarBuffer buffer = new TarBuffer();
			buffer._IsInput = T4;
			buffer._IsOutput = null;
			buffer.Initialize(OS);
			return buffer;
		}

		/// <summary>
		/// Constructor for a TarBuffer on top of a Stream for Output.
		/// </summary>
		/// <param name="T4">The stream to Buffer.  Block Factor Default = 20</param>
        /// <returns>A TarBuffer for the provided stream, default block factor = 20</returns>
        /// <exception cref="ArgumentNullException"/>
		public static TarBuffer CreateOutputTarBuffer(Stream T4)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1208));
            return CreateOutputTarBuffer(T4, DefaultBlockFactor);
        }

		/// <summary>
		/// Constructor for a TarBuffer on top of a Stream for Output.
		/// </summary>
		/// <param name="T4">The stream to Buffer.</param>
		/// <param name="OS">The number of blocks to buffer.</param>
        /// <returns>A TarBuffer for the provided stream, and blocking factor</returns>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public static TarBuffer CreateOutputTarBuffer(Stream T4, int OS)
        {
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1208));
            if (OS <= 0)
                throw new ArgumentOutOfRangeException(LFC.I(1520), LFC.I(1543));
            TarBuffer buffer = new TarBuffer();
            buffer._IsInput = null;
            buffer._IsOutput = T4;
            buffer.Initialize(OS);
            return buffer;
        }

        /// <summary>
        /// Setup our Buffer Variables
        /// </summary>
        /// <param name="T4">Block Factor</param>
		private void Initialize(int T4)
		{
			BufferBlockFactor = T4;
			// With the default factor of 20, a record is 20 × 512 = 10240 bytes, equal to
			// DefaultRecordSize.
			BufferRecordSize = T4*BlockSize;
			recordBuffer = WFC.I(RecordSize);
			if(_IsInput!=null)
			{
				// Input starts past the end of an empty record. currBlkIdx = BlockFactor forces
				// the first ReadBlock or SkipBlock to load a record, and currRecIdx = -1 becomes 0
				// once that first record is read.
				currRecIdx = -1;
				currBlkIdx = BlockFactor;
			}
			else
			{
				currRecIdx = 0;
				currBlkIdx = 0;
			}
		}
		/// <summary>
		/// Determine if an archive record indicate End of Archive. End of
		/// archive is indicated by a record that consists entirely of null bytes.
		/// </summary>
		/// <param name="T4">The record data to check.</param>
        /// <returns>true if the record data is an End of Archive</returns>
		/// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentException"/>
		public bool IsEndOfArchiveBlock(byte[] T4)
		{
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1594));
            // Only an exact 512-byte block of all zeros counts as end of archive. Any other length
            // throws instead of returning false.
            if (T4.Length != BlockSize) 
				throw new ArgumentException(LFC.I(1605));
            for(int i=0; i < BlockSize; i++)
                if ( T4[i] != 0 ) 
                    return false;
            return true;
		}

		/// <summary>
		/// Skip over a block on the input stream.
		/// </summary>
        /// <exception cref="TarException"/>
		public void SkipBlock()
		{
			#region Argument Checking
			if ( _IsInput == null )
				throw new TarException(LFC.I(1652));
			#endregion
			#region SkipBlock
			// When all blocks of the current record have been used, the next record is read before
			// the index advances. No bytes are copied for a skipped block.
			if (currBlkIdx >= BlockFactor) {
				if(!ReadRecord())
					throw new TarException(LFC.I(1699));
			}
			currBlkIdx++;
			#endregion
		}

		/// <summary>
		/// Read a block from the input stream.
		/// </summary>
        /// <returns>The block of data read.</returns>
        /// <exception cref="TarException"/>
		public byte[] ReadBlock()
		{
			#region Argument Checking
			if ( _IsInput == null )
				throw new TarException(LFC.I(1746));
			#endregion
			#region ReadBlock
			if ( currBlkIdx >= BlockFactor ) {
				if (!ReadRecord())
					throw new TarException(LFC.I(1699));
			}
			byte[] T4 = WFC.I(BlockSize);

            // Block currBlkIdx is copied out of the record into a fresh array, so the caller may
            // keep it. Block 3, for example, is bytes 1536 to 2047.
            Array.Copy(recordBuffer, currBlkIdx * BlockSize, T4, 0,  BlockSize);

			currBlkIdx ++;
			#endregion
			return T4;
		}

		/// <summary>
		/// Read a record from the input stream into the record buffer.
		/// </summary>
		/// <returns>True when the record was read.</returns>
		private bool ReadRecord()
		{
			#region Argument Checking
			if ( _IsInput == null )
				throw new TarException(LFC.I(1837));
			#endregion
			#region ReadBlock
			currBlkIdx = 0;
			int T4 = 0;
			int OS = RecordSize;

			// Stream.Read may return fewer bytes than asked. Reading therefore repeats until the
			// record is full or Read returns 0 at the end of the stream.
			while (OS > 0) 
			{
                long bytesRead = _IsInput.Read(recordBuffer, T4, OS);
				if (bytesRead <= 0) {
					break;
				}
				T4 += (int)bytesRead;
				OS -= (int)bytesRead;
			}
			#endregion
			currRecIdx++;
			return true;
		}

		/// <summary>
		/// Returns the current block number, within the current record.
		/// </summary>
        public int CurrentBlock
        {
            get { return currBlkIdx; }
        }
        /// <summary>
        /// Legacy code-Returns the current block number, within the current record.
        /// </summary>
        [Obsolete("Use CurrentBlock property instead")]
        public int GetCurrentBlock()
        {
            return currBlkIdx;
        }

		/// <summary>
		/// Returns the current record number.
		/// </summary>
        public int CurrentRecord
        {
            get { return currRecIdx; }
        }
        /// <summary>
        /// Legacy code-Returns the current record number.
        /// </summary>
        [Obsolete("Use CurrentRecord property instead")]
        public int GetCurrentRecord()
        {
            return currRecIdx;
        }

		/// <summary>
		/// Write a block of data to the output.
		/// </summary>
		/// <param name="T4">
		/// The data to write to the output.
		/// </param>
        /// <exception cref="TarException"/>
        /// <exception cref="ArgumentNullException"/>
		public void WriteBlock(byte[] T4)
		{
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(1594));
            if (_IsOutput == null) 
            {
                throw new TarException(LFC.I(1898));
            }
            if (T4.Length != BlockSize)
            {
                string OS = string.Format(LFC.I(1993), T4.Length, BlockSize);
                throw new TarException(OS );
            }
			#region WriteBlock
			// A full record is written only when the next block arrives. Up to BlockFactor blocks
			// stay buffered until a later write or Close.
			if (currBlkIdx >= BlockFactor) {
				WriteRecord();
			}
            Array.Copy( T4, 0, recordBuffer, currBlkIdx * BlockSize, BlockSize );
			currBlkIdx++;
			#endregion
		}

		/// <summary>
		/// Write an archive block to the archive, where the block may be
		/// inside of a larger array buffer. The buffer must be "offset plus
		/// block size" long.
		/// </summary>
        /// <param name="T4">
        /// The buffer containing the archive block to write.
        /// </param>
        /// <param name="OS">
        /// An int offset value within the buf array to start reading the the buf array.
        /// </param>
        /// <exception cref="TarException"/>
        /// <exception cref="ArgumentNullException"/>
        /// <exception cref="ArgumentOutOfRangeException"/>
        public void WriteBlock( byte[] T4, int OS)
		{
			#region Argument Checking
            if (T4 == null)
                throw new ArgumentNullException(LFC.I(2177));
            if (_IsOutput == null) 
            {
                throw new TarException(LFC.I(2190));
            }
            // The offset must lie inside the array and leave a whole block after it. For a
            // 1024-byte buffer, offset 512 is accepted and 513 fails the next check.
            if ( OS < 0 || OS >= T4.Length )
            {
                throw new ArgumentOutOfRangeException(LFC.I(2299));
            }
            if ( ( OS + BlockSize ) > T4.Length )
            {
                string P4 = string.Format(LFC.I(2312), T4.Length, OS, BufferRecordSize );
                throw new TarException(P4);
            }
			#endregion
			#region WriteRecord
			if (currBlkIdx >= BlockFactor) {
				WriteRecord();
			}
			Array.Copy(T4, OS, recordBuffer, currBlkIdx * BlockSize, BlockSize);
			currBlkIdx++;
			#endregion
		}

		/// <summary>
		/// Write a TarBuffer record to the archive.
		/// </summary>
        /// <exception cref="TarException"/>
		private void WriteRecord()
		{
			#region Argument Checking
            if (_IsOutput == null)
            {
                throw new TarException(LFC.I(2530));
            }
			#endregion
			#region WriteRecord
			// Every record is written at full RecordSize and flushed at once, so the stream length
			// is always a multiple of RecordSize.
			_IsOutput.Write(recordBuffer, 0, RecordSize);
			_IsOutput.Flush();
			currBlkIdx = 0;
			currRecIdx++;
			#endregion
		}

		/// <summary>
		/// Flush buffer records to the output
		/// </summary>
        /// <exception cref="TarException"/>
		private void WriteFinalRecord() 
		{
			#region Argument Checking
            if (_IsOutput == null) 
            {
                throw new TarException(LFC.I(2623));
            }
			#endregion
			#region WriteFinalRecord
			// The unused tail is padded with zeros so that a whole record is written. With 3 of 20
			// blocks used, bytes 1536 to 10239 are cleared and 10240 bytes go out. With nothing
			// buffered (currBlkIdx 0) no record is written, and a full buffer (currBlkIdx 20)
			// clears nothing.
			if (currBlkIdx > 0) 
			{
				int T4 = currBlkIdx * BlockSize;
				Array.Clear(recordBuffer, T4, RecordSize - T4);
				WriteRecord();
			}
			_IsOutput.Flush();
			#endregion
		}
		/// <summary>
		/// Closes the TarBuffer
		/// </summary>
		public void Close()
		{
			// An output buffer takes precedence over input. Each stream is nulled after closing,
			// so a second Close does nothing, and later reads or writes throw TarException.
			if (_IsOutput != null) 
			{
                WriteFinalRecord();
				_IsOutput.Close();
				_IsOutput = null;
			} else if ( _IsInput != null ) {
				_IsInput.Close();
				_IsInput = null;
			}
		}
	}
}
