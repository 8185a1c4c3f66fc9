/*
 * Describes one device backup folder on disk. ParseBackupInfo reads the status and manifest
 * property-list files, takes the display name, IMEI and version from Info.plist, and loads the
 * file record list from Manifest.mbdb. Name, CreationTime, IsEncryption and BackupFileRecordList
 * are filled by that call. Each database path property looks for a fixed file name first in the
 * folder root, then under a Snapshot subfolder, and returns an empty string when neither exists.
 * Device creates one device object over this folder on first use; Delete disconnects and disposes
 * it before removing the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.iTunesBackupDevice.COM;
using ZALRELIN.Device.IOS;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.iTunesBackupDevice  
{
    public class BackupDiretoryInfo : IBackupFileInfo
    {
        /// <summary>
        /// Empty until ParseBackupInfo reads a display name.
        /// </summary>
        private String name = String.Empty;

        private String filePath = String.Empty;

        /// <summary>
        /// Holds the construction time until ParseBackupInfo replaces it with the Status.plist
        /// date.
        /// </summary>
        private DateTime createTime = DateTime.Now;

        private bool isEncryption = false;

        /// <summary>
        /// iTunesBackupDevice
        /// </summary>
        private iTunesBackupDevice device;

        /// <summary>
        /// Status.plist
        /// </summary>
        private StatusRecord status;

        public StatusRecord Status {
            get {

                return status;

            }

        }

        /// <summary>
        /// Manifest.plist
        /// </summary>
        private MainFestRecord mainFest;
	    

        /// <summary>
        /// Filled from Manifest.mbdb by ParseBackupInfo and null until then. GetPhotoPath reads it,
        /// so it needs a successful parse first.
        /// </summary>
        private List<MBFileRecord> backupFileRecordList;

        public List<MBFileRecord> BackupFileRecordList {
            get {
                return backupFileRecordList;
            }
        }

        public MainFestRecord MainFest {
            get {
                return mainFest;
            }
        }


        /// <summary>
        /// For a folder X and fixed name N, X/N is returned if it exists, else X/Snapshot/N. An
        /// empty string, not null, means neither file exists.
        /// </summary>
        public string SMSDBFullPath {
            get {
                
                String smsPath = System.IO.Path.Combine(this.FilePath, "3d0d7e5fb2ce288813306e4d4636395e047a3d28");
                if (System.IO.File.Exists(smsPath)) {
                    return smsPath;
                }
                smsPath = System.IO.Path.Combine(System.IO.Path.Combine(this.FilePath, "Snapshot"), "3d0d7e5fb2ce288813306e4d4636395e047a3d28");
                if (System.IO.File.Exists(smsPath)) {
                    return smsPath;
                }
                return string.Empty;
            }
        }


        /// <summary>
        /// Same root-then-Snapshot lookup, with its own fixed name.
        /// </summary>
        public string ContactDBFullPath {
            get {
                String contactDBPath = System.IO.Path.Combine(this.FilePath, "31bb7ba8914766d4ba40d6dfb6113c8b614be442");
                if (System.IO.File.Exists(contactDBPath)) {
                    return contactDBPath;
                }
                contactDBPath = System.IO.Path.Combine(System.IO.Path.Combine(this.FilePath, "Snapshot"), "31bb7ba8914766d4ba40d6dfb6113c8b614be442");
                if (System.IO.File.Exists(contactDBPath)) {
                    return contactDBPath;
                }
                return string.Empty;
            }
        }

        public string ContactImageDBFullPath {
            get {
                String contactImageDBPath = System.IO.Path.Combine(this.FilePath, "cd6702cea29fe89cf280a76794405adb17f9a0ee");
                if (System.IO.File.Exists(contactImageDBPath)) {
                    return contactImageDBPath;
                }
                contactImageDBPath = System.IO.Path.Combine(System.IO.Path.Combine(this.FilePath, "Snapshot"), "cd6702cea29fe89cf280a76794405adb17f9a0ee");
                if (System.IO.File.Exists(contactImageDBPath)) {
                    return contactImageDBPath;
                }
                return string.Empty;
            }
        }

        public string CalllogDBFullPath {
            get {
                
                String calllogDBPath = System.IO.Path.Combine(this.FilePath, "2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca");
                if (System.IO.File.Exists(calllogDBPath)) {
                    return calllogDBPath;
                }
                calllogDBPath = System.IO.Path.Combine(System.IO.Path.Combine(this.FilePath, "Snapshot"), "2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca");
                if (System.IO.File.Exists(calllogDBPath)) {
                    return calllogDBPath;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Uses a different fixed name from CalllogDBFullPath, with the same root-then-Snapshot
        /// order.
        /// </summary>
        public String iOS8CalllogDBFullPath {
            get {

                String calllogDBPath = System.IO.Path.Combine(this.FilePath, "5a4935c78a5255723f707230a451d79c540d2741");
                if (System.IO.File.Exists(calllogDBPath))
                {
                    return calllogDBPath;
                }
                calllogDBPath = System.IO.Path.Combine(System.IO.Path.Combine(this.FilePath, "Snapshot"), "5a4935c78a5255723f707230a451d79c540d2741");
                if (System.IO.File.Exists(calllogDBPath))
                {
                    return calllogDBPath;
                }
                return string.Empty;
            }
        }
        /// <summary>
        /// Looks under the user's My Music folder rather than the backup folder, so the result does
        /// not depend on FilePath.
        /// </summary>
        public string ITunesMusicLibraryXMLPath {
            get {
                
                String path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes/iTunes Music Library.xml");
                if (System.IO.File.Exists(path)) {
                    return path;
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Same My Music lookup, for the binary library file. Both outcomes are also written to the
        /// trace output.
        /// </summary>
        public string ITunesMusicLibraryITLPath {
            get {
                
                String path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic), "iTunes/iTunes Library.itl");
                if (System.IO.File.Exists(path)) {
                    System.Diagnostics.Trace.WriteLine("iTunes Library.itl Localtion:" + path);
                    return path;
                }
                System.Diagnostics.Trace.WriteLine("iTunes Library.itl not exsit");
                return string.Empty;
            }
        }

        public string PhotoDBFullPath {
            get {
                
                String photoDBPath = System.IO.Path.Combine(this.FilePath, "12b144c0bd44f2b3dffd9186d3f9c05b917cee25");
                if (System.IO.File.Exists(photoDBPath)) {
                    return photoDBPath;
                }
                photoDBPath = System.IO.Path.Combine(System.IO.Path.Combine(this.FilePath, "Snapshot"), "12b144c0bd44f2b3dffd9186d3f9c05b917cee25");
                if (System.IO.File.Exists(photoDBPath)) {
                    return photoDBPath;
                }
                return string.Empty;
            }
        }

	    

        #region 构造函数
        /// <summary>
        /// Only stores the path; nothing is read until ParseBackupInfo.
        /// </summary>
        public BackupDiretoryInfo(String backupDiretory) {
            filePath = backupDiretory;
        }
        #endregion 构造函数

        #region 提取

        bool isParse = false;
        /// <summary>
        /// Runs once. The flag is set only after a full parse, so a failed attempt is made again on
        /// a later call.
        /// </summary>
        public bool ParseBackupInfo()
        {
            try
            {
                // After an earlier success, this returns true without reading anything again.
                if (isParse)
                {
                    return isParse;
                }
                // ParsePlistFile catches its own read errors and falls back to a freshly created
                // instance.
                this.status = ParsePlistFile<StatusRecord>("Status.plist");
                this.mainFest = ParsePlistFile<MainFestRecord>("Manifest.plist");

                string plistInfoFilePath = System.IO.Path.Combine(this.FilePath, "Info.plist");
                string maniferMbsdFilePath = System.IO.Path.Combine(this.FilePath, "Manifest.mbdb");
                {
                    try
                    {
                        // The first attempt reads Info.plist directly as a dictionary. Any
                        // exception here, from the read or from the key lookups and conversions,
                        // falls through to the fallback below.
                        NSDictionary filelistDictionary = NSDictionary.FromFile(plistInfoFilePath);
                        this.mainFest.IMEI = filelistDictionary["IMEI"].ToString();
                        this.mainFest.DisplayName = filelistDictionary["Display Name"].ToString();
                        this.mainFest.MyiTunesVersion = new Version(filelistDictionary["iTunes Version"].ToString());
                        this.name = filelistDictionary["Display Name"].ToString();
                    }
                    catch
                    {
                        // The fallback goes through the plist conversion and serializer instead. A
                        // missing display name is taken from the manifest's Lockdown device name,
                        // or else from the status date as text.
                        MainFestRecord unencryptedFileInfo = ParsePlistFile<MainFestRecord>("Info.plist");
                        if (unencryptedFileInfo.DisplayName == null)
                        {
                            if (mainFest.Lockdown != null)
                            {
                                unencryptedFileInfo.DisplayName = mainFest.Lockdown.DeviceName;
                            }
                            else
                            {
                                unencryptedFileInfo.DisplayName = status.Date.ToString();
                            }
                        }
                        this.mainFest.IMEI = unencryptedFileInfo.IMEI;
                        this.mainFest.DisplayName = unencryptedFileInfo.DisplayName;
                        // MyiTunesVersion is set only when the version string is present. new
                        // Version throws on a malformed string, and that ends the whole parse as a
                        // failure through the outer catch.
                        if (unencryptedFileInfo.iTunesVersion != null)
                        {
                            this.mainFest.MyiTunesVersion = new Version(unencryptedFileInfo.iTunesVersion);
                        }
                        this.name = unencryptedFileInfo.DisplayName;
                    }
                }

                // Runs after both branches and dereferences status and mainFest. A null from
                // either ends the parse through the outer catch.
                this.createTime = this.status.Date;
                this.isEncryption = this.mainFest.IsEncrypted;
                // Manifest.mbdb is read last. If it fails, name, createTime and isEncryption stay
                // set from the steps above, while the method still returns false.
                Manifest manifest = new Manifest(maniferMbsdFilePath);
                this.backupFileRecordList = manifest.ReadMBFileRecordList();
                isParse = true;
                return true;
            }
            catch (Exception xe)
            {
                // Errors are written to the trace and reported as false. GetAllBackupDiretoryInfo
                // leaves such folders out.
                Trace.WriteLine(xe);
                return false;
            }
        }

        #endregion 提取

        #region 访问者

        public string Name
        {
            get
            {
                return name;
            }
        }

        public string FilePath
        {
            get
            {
                return filePath;
            }
        }

        public DateTime CreationTime {
            get {
                return createTime;
            }
        }


        #endregion 访问者

        #region 私有方法

        /// <summary>
        /// Reads the whole file into memory and converts it to XML with PListHelper.Plist2XML. It
        /// then strips spaces and hyphens from the top-level keys and deserializes into T, so
        /// "Display Name" becomes "DisplayName". Any exception is traced, and the default instance
        /// is returned.
        /// </summary>
        private T ParsePlistFile<T>(string fileName) where T:class
        {
            T result = System.Activator.CreateInstance<T>();
            try
            {
                string fileFullPath = System.IO.Path.Combine(filePath, fileName);
                NSDictionary statusDictionary=null;
                using (System.IO.Stream openStream = new System.IO.FileStream(fileFullPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    byte[] bufer = new byte[openStream.Length];
                    openStream.Read(bufer, 0, bufer.Length);
                    byte[] xmlData = null;
                    PListHelper.Plist2XML(bufer, out xmlData);
                    if (xmlData!=null&&xmlData.Length>0)
                    {
                        statusDictionary = NSDictionary.FromStream(new System.IO.MemoryStream(xmlData));
                    }
                }
                                
                if (statusDictionary!=null)
                {
                    // Only top-level keys are rewritten; nested dictionaries keep their keys
                    // unchanged.
                    NSDictionary newStatusDictionary = new NSDictionary();
                    foreach (var item in statusDictionary)
                    {
                        newStatusDictionary.Add(item.Key.Replace(" ", string.Empty).Replace("-", string.Empty), item.Value);
                    }
                    PListSerializer plistSerializer = new PListSerializer();
                    // The as-cast yields null if the serializer returns something other than T,
                    // and that null replaces the default instance.
                    result = plistSerializer.Deserialize(newStatusDictionary, typeof(T)) as T;
                }
            }
            catch (Exception x)
            {
                Trace.TraceError("ParsePlistFile:" + x.Message);
            }
            return result;
        }

	    #endregion 私有方法

        #region 删除

        /// <summary>
        /// A device created through Device is disconnected and disposed first; the folder is
        /// deleted either way.
        /// </summary>
        public void Delete()
        {
            if (device != null)
            {
                device.DisConnect();
                device.Dispose();
                device = null;
            }
            // Deletes recursively. An exception from Directory.Delete reaches the caller.
            System.IO.Directory.Delete(FilePath, true);
        }
        #endregion
        /// <summary>
        /// 直接返回路径提取更快
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetPhotoPath(string path)
        {
            // The input is prefixed with Media/ and compared exactly with each record's Path.
            // Example: for a/b.jpg, the record must have the Path Media/a/b.jpg.
            String dbPath = "Media/" + path;
            MBFileRecord temFile = this.BackupFileRecordList.Find((t) =>
            {
                if (t.Path == dbPath)
                {
                    return true;
                }
                return false;
            });
            // A record without a key gives null. Otherwise the key is used as a file name in the
            // folder root, with no Snapshot fallback, and null is returned when that file is
            // missing.
            if (temFile.key == null)
            {
                return null;
            }
            dbPath = System.IO.Path.Combine(this.FilePath, temFile.key);
            if (System.IO.File.Exists(dbPath))
            {
                return dbPath;
            }
            return null;
        }
	    /// <summary>
	    /// Created on first access with false as the second argument, and cached until Delete
	    /// disposes it.
	    /// </summary>
	    public IMobileDevice Device {
	        get {
                if (device == null)
                {
                    device = new iTunesBackupDevice(this, false);
                    
                }
                return device;

	        }
	    }

	    /// <summary>
	    /// Copied from the manifest's IsEncrypted during ParseBackupInfo; false until then.
	    /// </summary>
	    public bool IsEncryption {
	        get {
                return this.isEncryption;

	        }
        }
    }

    /// <summary>
    /// 序列化保存 Status.plist文件
    /// </summary>
    public class StatusRecord
    {
        public StatusRecord()
        {

        }
        public string BackupState { get; set; }

        /// <summary>
        /// Becomes the backup's CreationTime and, as text, the last-resort display name.
        /// </summary>
        public DateTime Date { get; set; }

        public bool IsFullBackup { get; set; }

        public string SnapshotState { get; set; }

        public string UUID { get; set; }

        public string Version { get; set; }
    }

    /// <summary>
    /// /序列化 MainFest.plist
    /// </summary>
    public class MainFestRecord
    {
        /// <summary>
        /// ParseBackupInfo overwrites IMEI, DisplayName and MyiTunesVersion with values read from
        /// Info.plist.
        /// </summary>
        public MainFestRecord() { }

        public bool IsEncrypted { get; set; }

        public string IMEI { get; set; }

        public string DisplayName { get; set; }

        /// <summary>
        /// Raw version string, read in the Info.plist fallback path; MyiTunesVersion holds the
        /// parsed form.
        /// </summary>
        public string iTunesVersion { get; set; }

        public Version MyiTunesVersion { get; set; }

        /// <summary>
        /// May be null. When it is set, its DeviceName is used if Info.plist gives no display name.
        /// </summary>
        public LockDown Lockdown { get; set; }
    }
    
    /// <summary>
    /// MainFext Lockdown结构
    /// </summary>
    public class LockDown
    {
        public LockDown()
        {

        }
        public string ProductType { get; set; }

        public string DeviceName { get; set; }

        public string SerialNumber { get; set; }

        public string ProductVersion { get; set; }

        public string BuildVersion { get; set; }

        public string UniqueDeviceID { get; set; }
    }
}
