/*
 * Reads one device backup folder and exposes file paths inside it. ParseBackupInfo checks for
 * Info.plist plus Manifest.db or Manifest.mbdb, reads Status.plist, Manifest.plist and Info.plist
 * into StatusRecord and MainFestRecord, picks the folder layout from the status version, and loads
 * the manifest's file records. It must succeed before GetPhotoPath or BackupFileRecordList is
 * used. The *FullPath properties map fixed keys through GetBackupFilePath and return an empty
 * string when the file is absent. Device lazily wraps this object in an iTunesBackupDevice, which
 * Delete disposes before removing the folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using ZALRELIN.Data;
using ZALRELIN.Device.IOS.Protocols;
using ZALRELIN.Serialization;
using ZALRELIN.Device.iTunesBackup;

namespace ZALRELIN.Device.iTunesBackup
{
	public class BackupDiretoryInfo : IBackupFileInfo
	{
		private bool isEncryption = false;
		private StatusRecord status = null;
		private MainFestRecord mainFest = null;
		/// <summary>
		/// Set only after a full successful parse. ParseBackupInfo returns early when it is true,
		/// so a failed parse is tried again on the next call.
		/// </summary>
		private bool isParse = false;
		private iTunesBackupDevice device = null;
		/// <summary>
		/// True when the Status.plist version has a major part of 3 or more; it switches
		/// GetBackupFilePath to the two-character subfolder layout.
		/// </summary>
		private bool isIOS10Backup = false;
		/// <summary>
		/// Null until ParseBackupInfo succeeds.
		/// </summary>
		private List<MBFileRecord> backupFileRecordList;

		private string name = string.Empty;
		private string filePath = string.Empty;
		/// <summary>
		/// Keeps the construction time unless parsing reaches the Info.plist or Status.plist date
		/// steps.
		/// </summary>
		private DateTime createTime = DateTime.Now;
		
		public BackupDiretoryInfo(string backupDiretory)
		{
			filePath = backupDiretory;
		}
		
		public bool ParseBackupInfo()
		{
            try
            {
				if (isParse) return isParse;
				
				string plistPath = Path.Combine(FilePath, "Info.plist");
				string manifestPath_ios9 = Path.Combine(FilePath, "Manifest.mbdb");
				string manifestPath_ios10 = Path.Combine(FilePath, "Manifest.db");

				bool manifestExists = File.Exists(manifestPath_ios9);
				bool manifest2Exists = File.Exists(manifestPath_ios10);
				// Needs Info.plist and at least one manifest. A folder with Info.plist and only
				// Manifest.mbdb passes; a folder without Info.plist fails whatever manifests it
				// has.
				if (!File.Exists(plistPath) || !manifestExists && !manifest2Exists)
				{
					isParse = false;
					return isParse;
				}
				
				// ParsePlistFile swallows read errors and falls back to a fresh instance, so a
				// missing Status.plist shows up later as a null Version, which makes the Version
				// constructor throw into the outer catch.
				status = ParsePlistFile<StatusRecord>("Status.plist");
				mainFest = ParsePlistFile<MainFestRecord>("Manifest.plist");
				
                try
                {
                    // Raw read of Info.plist using the original spaced key names. Any failure here
                    // is ignored and the typed read below still runs.
                    NSDictionary infoPlist = NSDictionary.FromFile(plistPath);
                    if (infoPlist.ContainsKey("IMEI"))
                    {
                        mainFest.IMEI = infoPlist["IMEI"].ToString();
                    }
                    if (infoPlist.ContainsKey("Display Name"))
                    {
                        mainFest.DisplayName = infoPlist["Display Name"].ToString();
                    }
                    if (infoPlist.ContainsKey("iTunes Version"))
                    {
                        mainFest.MyiTunesVersion = new Version(infoPlist["iTunes Version"].ToString());
                    }

                    if (infoPlist.ContainsKey("Display Name"))
                    {
                        name = infoPlist["Display Name"].ToString();
                    }
                }
                catch { }

				try
                {
                    // Second read of Info.plist through the key-stripping parser, so a key such as
                    // "Display Name" maps to DisplayName. These values overwrite the raw ones. If
                    // the version string can't be converted, name and createTime keep their
                    // earlier values.
                    MainFestRecord info = ParsePlistFile<MainFestRecord>("Info.plist");
                    mainFest.IMEI = info.IMEI;
					mainFest.DisplayName = info.DisplayName;
                    mainFest.MyiTunesVersion = new Version(info.iTunesVersion);
                    name = info.DisplayName;
                    createTime = info.LastBackupDate;
                }
                catch
                {
                }
				// Example: a status version "3.3" gives Major 3, so the subfolder layout is used,
				// while "2.4" gives 2 and the flat layout.
				Version ver = new Version(status.Version);
				isIOS10Backup = (ver.Major >= 3);
				// This check must come after the isIOS10Backup assignment, since both paths go
				// through GetBackupFilePath. A missing file yields an empty string, which
				// File.Exists reports as false. isParse stays false on this exit.
				if (!File.Exists(SMSDBFullPath) || !File.Exists(ContactDBFullPath))
				 return false;
				
				// Replaces any date taken from Info.plist with the Status.plist date converted to
				// local time.
				this.createTime = status.Date.ToLocalTime();
				isEncryption = mainFest.IsEncrypted;  //是否加密的备份
				
				string fullManifestPath;
				// When both manifests exist, Manifest.db is used.
				if (manifest2Exists)
					fullManifestPath = manifestPath_ios10;
				else 
					fullManifestPath = manifestPath_ios9;
					
				// The chosen manifest is parsed, and its Files values become the record list that
				// GetPhotoPath searches.
				MbdbFileParser manifestMbdb = new MbdbFileParser(fullManifestPath);
			    backupFileRecordList = new List<MBFileRecord>(manifestMbdb.Files.Values);
				isParse = true;
				
				return true;
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return false;
            }
		}

		/// <summary>
		/// Deserializes a plist in the backup folder into T. Keys are rewritten by dropping spaces
		/// and hyphens so they match property names; for example, "iTunes Version" becomes
		/// iTunesVersion. Any exception, or a null dictionary, leaves the default instance as the
		/// result. T needs a public parameterless constructor for Activator.
		/// </summary>
		private T ParsePlistFile<T>(string fileName) where T : class
		{
			T info = Activator.CreateInstance<T>(); 
			try
			{
				string fullPath = Path.Combine(filePath, fileName);
				NSDictionary dic = NSDictionary.FromFile(fullPath);
				if (dic != null)
				{
				   
					NSDictionary newDic = new NSDictionary();
					foreach (KeyValuePair<string, object> de in dic)
					{
						newDic.Add(de.Key.Replace(" ", string.Empty).Replace("-", string.Empty), de.Value);
					}
					
				   PListSerializer serializer = new PListSerializer();
					info = serializer.Deserialize(newDic, typeof(T)) as T;
				}
			}
			catch (Exception e)
			{ 
				string msg = e.Message;
			}
			return info;
		}
		
		/// <summary>
		/// Maps a manifest key to a file path. With isIOS10Backup set, the first two characters
		/// name a subfolder: key "ab12" under folder F gives F/ab/ab12, otherwise F/ab12. In the
		/// subfolder case a key shorter than two characters makes Substring throw.
		/// </summary>
		public string GetBackupFilePath(string key)
		{
			if (isIOS10Backup)
			{
				return PathUtils.Combine(FilePath, key.Substring(0, 2), key);
			}
			
			return Path.Combine(FilePath, key);
		}
		
		public StatusRecord Status { get => status; }
		
		public List<MBFileRecord> BackupFileRecordList { get => backupFileRecordList; }
		
		public MainFestRecord MainFest { get => mainFest; }
		
		/// <summary>
		/// This and each *FullPath property below follow one rule. A fixed key is mapped through
		/// GetBackupFilePath, and the path is returned only if the file exists, else an empty
		/// string. The result therefore depends on isIOS10Backup having been set.
		/// </summary>
		public string SMSDBFullPath
		{
			get
			{
				string smsDBPath = GetBackupFilePath("3d0d7e5fb2ce288813306e4d4636395e047a3d28"); 
				if (File.Exists(smsDBPath)) return smsDBPath;
					
				return string.Empty;
			}
		}
		
		public string ContactDBFullPath
		{
			get
			{
				string contactDBPath = GetBackupFilePath("31bb7ba8914766d4ba40d6dfb6113c8b614be442");
				if (File.Exists(contactDBPath)) return contactDBPath;

				return string.Empty;
			}
		}
		
		public string ContactImageDBFullPath
		{
			get
			{
				string contactImageDBPath = GetBackupFilePath("cd6702cea29fe89cf280a76794405adb17f9a0ee");
				if (File.Exists(contactImageDBPath)) return contactImageDBPath;

				return string.Empty;
			}
		}
		
		public string ContactAccountDBFullPath
		{
			get
			{
				string groupDBPath = GetBackupFilePath("943624fd13e27b800cc6d9ce1100c22356ee365c");
				if (File.Exists(groupDBPath)) return groupDBPath;
					
				return string.Empty;
			}
		}
		
		public string CalllogDBFullPath
		{
			get
			{
				string calllogdbPath = GetBackupFilePath("2b2b0084a1bc3a5ac8c27afdf14afb42c61a19ca");
				if (File.Exists(calllogdbPath)) return calllogdbPath;
					
				return string.Empty;
			}
		}
		
		//ios8
		public string CalllogDBFullPath_iOS8
		{
			get
			{
				string calllogdbPath = GetBackupFilePath("5a4935c78a5255723f707230a451d79c540d2741");
				if (File.Exists(calllogdbPath)) return calllogdbPath;
					
				return string.Empty;
			}
		}
		
		public string CalendarDBFullPath
		{
			get
			{
				string calendardbPath = GetBackupFilePath("2041457d5fe04d39d0ab481178355df6781e6858");
				if (File.Exists(calendardbPath)) return calendardbPath;
				
				return string.Empty;
			}
		}
		
		public string NotesDBFullPath
		{
			get
			{
				string notesdbPath = GetBackupFilePath("ca3bc056d4da0bbf88b5fb3be254f3b7147e639c");
				if (File.Exists(notesdbPath)) return notesdbPath;
				
				return string.Empty;
			}
		}
		
		public string NotesDBFullPath_iOS9
		{
			get
			{
				string notesdbPath = GetBackupFilePath("4f98687d8ab0d6d1a371110e6b7300f6e465bef2");
				if (File.Exists(notesdbPath)) return notesdbPath;
				
				return string.Empty;
			}
		}
		
		public string BookmarkDBFullPath
		{
			get
			{
				string bookmarkdbPath = GetBackupFilePath("d1f062e2da26192a6625d968274bfda8d07821e4");
				if (File.Exists(bookmarkdbPath)) return bookmarkdbPath;
				
				return string.Empty;
			}
		}

		/// <summary>
		/// Unlike the backup paths, this property and the next look in the user's Music folder, not
		/// in the backup folder.
		/// </summary>
		public string ITunesMusicLibraryXMLPath
		{
			get
			{
				string libraryXmlPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),"iTunes\\iTunes Music Library.xml");
				if (File.Exists(libraryXmlPath)) return libraryXmlPath;
				
				return string.Empty;
			}
		}
		
		public string ITunesMusicLibraryITLPath
		{
			get
			{
				string libraryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic),"iTunes\\iTunes Library.itl");
				if (File.Exists(libraryPath))
				{
					Trace.WriteLine("iTunes Library.itl Localtion:"+libraryPath);
					return libraryPath;
				}
				else
					Trace.WriteLine("iTunes Library.itl not exsit");
				return string.Empty;
			}
		}
		
		
		public string PhotoDBFullPath
		{
			get
			{
				
				string photodbPath = GetBackupFilePath("12b144c0bd44f2b3dffd9186d3f9c05b917cee25");
				if (File.Exists(photodbPath)) return photodbPath;
				
				return string.Empty;
			}
		}
		
		public string Name { get => name; }
		
		public string FilePath { get => filePath; }
		
		public DateTime CreationTime { get => createTime; }
		
		/// <summary>
		/// Created on first access and reused. Delete disposes it and sets it to null, so a later
		/// access builds a new one.
		/// </summary>
		public IMobileDevice Device
		{
			get
			{
				if (device == null)
				{
					device = new iTunesBackupDevice(this, false);
				}
				return device;
			}
		}
		
		public bool IsEncryption { get => isEncryption; }
		
		/// <summary>
		/// Disposes the device if Device was accessed before, then removes the folder.
		/// </summary>
		public void Delete()
		{
			if (device != null)
			{
				device.Dispose();
				device = null;
			}
			// Recursive, so every file and subfolder of the backup is removed.
			Directory.Delete(FilePath, true);
		}
		
		/// <summary>
		/// Looks up the manifest record whose path is "Media/" plus path; for example, "a.jpg"
		/// matches "Media/a.jpg". Needs a successful ParseBackupInfo, because the list is null
		/// before that. No match returns an empty string.
		/// </summary>
		public string GetPhotoPath(string path)
		{
			string dbPath = "Media/" + path;
			
			MBFileRecord file = BackupFileRecordList.Find(t => t.Path == dbPath);
			if(file == null)
			{
				return String.Empty;
			}
			
			// When the matched record has no key, records whose path contains the V1 thumbnail
			// prefix are tried, then those with the V2 prefix. The first keyed record whose mapped
			// file exists wins.
			if (string.IsNullOrEmpty(file.Key))
			{
				dbPath = "Media/PhotoData/Thumbnails/V1/" + path;
				
				List<MBFileRecord> files = BackupFileRecordList.FindAll(t => t.Path.Contains(dbPath));
				
				foreach (MBFileRecord f in files)
				{
					if (!string.IsNullOrEmpty(f.Key))
					{
						dbPath = GetBackupFilePath(f.Key);
						if (File.Exists(dbPath)) return dbPath;
					}
				}
				
				dbPath = "Media/PhotoData/Thumbnails/V2/" + path;
				
				files = BackupFileRecordList.FindAll(t => t.Path.Contains(dbPath));
				
				foreach (MBFileRecord f in files)
				{
					if (!string.IsNullOrEmpty(f.Key))
					{
						dbPath = GetBackupFilePath(f.Key);
						if (File.Exists(dbPath)) return dbPath;
					}
				}
				
			}
			
			// A keyless record yields an empty path, and File.Exists returns false for that. This
			// branch returns null, unlike the empty string returned for an unmatched path.
			dbPath = string.IsNullOrEmpty(file.Key) ? string.Empty : GetBackupFilePath(file.Key);
			if (File.Exists(dbPath)) return dbPath;
			Trace.WriteLine("not find:" + path);
			return null;
		}
	}

	/// <summary>
	/// Status.plist fields after spaces and hyphens are stripped from its keys. Version decides the
	/// folder layout and Date becomes CreationTime.
	/// </summary>
	[Obfuscation]
    public class StatusRecord
	{
		public string BackupState { get; set; }
		
		public DateTime Date { get; set; }
		
		public bool IsFullBackup { get; set; }
		
		public string SnapshotState { get; set; }
		
		public string UUID { get; set; }
		
		public string Version { get; set; }
	}

	/// <summary>
	/// Filled from Manifest.plist and then patched from Info.plist by ParseBackupInfo, which also
	/// builds MyiTunesVersion from the version string.
	/// </summary>
	[Obfuscation]
    public class MainFestRecord
    {
		public bool IsEncrypted  { get; set; }
		
		public string IMEI { get; set; }
		
		public string DisplayName { get; set; }
		
		public string iTunesVersion { get; set; }
		
		public Version MyiTunesVersion { get; set; }
		
		public LockDown Lockdown { get; set; }
		
		public DateTime LastBackupDate { get; set; }
    }

	/// <summary>
	/// Nested record behind MainFestRecord.Lockdown, filled by the same deserializer.
	/// </summary>
	[Obfuscation]
    public class LockDown
    {
        public string ProductType { get; set; }
		
		public string DeviceName { get; set; }
		
		public string SerialNumber { get; set; }
		
		public string ProductVersion { get; set; }
		
		public string BuildVersion { get; set; }
		
		public string UniqueDeviceID { get; set; }
    }
}
