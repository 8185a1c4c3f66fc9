/*
 * Writes a backup manifest in a length-prefixed binary record format for the device's
 * CameraRollDomain. OnWork creates the target file and a BinaryWriter that every Write helper
 * shares. WriteManifestmbdb puts a fixed header first and, unless an empty manifest was requested,
 * WriteCameraRollDomain adds directory and file records gathered from the device file service and
 * from a freshly downloaded photo database. Each record ends with a property count byte, and
 * exactly that many property records must follow it. GetBuildTask routes files named Manifest.db
 * to MdbFileBuildTask instead.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.IOS.Protocols
{
    internal class MbdbFileBuildTask : AsyncTask
    {
        private AMDevice device;
        private IMutableFileInfo manifestDbFileInfo;
        /// <summary>
        /// Set in OnWork and used by every Write helper; it is null before OnWork runs.
        /// </summary>
        private BinaryWriter writer;
        /// <summary>
        /// Last id given to a record; it starts at 0, so the first record gets 1.
        /// </summary>
        private uint maxNodeId;
        private bool buildEmptydb;
                
        public MbdbFileBuildTask(AMDevice device, IMutableFileInfo manifestDbFileInfo, bool buildEmptydb)
        {
            this.device = device;
            this.manifestDbFileInfo = manifestDbFileInfo;
            this.buildEmptydb = buildEmptydb;
        }
        
        /// <summary>
        /// The name check is ordinal and ignores case, so MANIFEST.DB also selects
        /// MdbFileBuildTask, and any other name gets this class.
        /// </summary>
        public static AsyncTask GetBuildTask(AMDevice device, IMutableFileInfo manifestDbFileInfo, bool buildEmptydb)
        {
            if (string.Equals(manifestDbFileInfo.Name, "Manifest.db", StringComparison.OrdinalIgnoreCase))
            {
                return new MdbFileBuildTask(device, manifestDbFileInfo, buildEmptydb);
            }
            else
            {
                return new MbdbFileBuildTask(device, manifestDbFileInfo, buildEmptydb);
            }
        }

        /// <summary>
        /// Any exception deletes the half-written file and is rethrown, so false is never returned.
        /// A cancel makes the writers return early and still yields true, with the file holding the
        /// records written so far.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            bool ok = false;
            Loger.WriteLine("Build Mbdb Start", LogLevel.Normal);
            try
            {
                // The using block closes the stream before success is logged.
                using (Stream stream = manifestDbFileInfo.Create(FileOptions.SequentialScan))
                {
                    writer = new BinaryWriter(stream);
                    WriteManifestmbdb();
                }
                Loger.WriteLine("Build Mbdb Finished.", LogLevel.Normal);
                ok = true;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("Build Mbdb Error: ", ex);

                manifestDbFileInfo.Delete();
                throw;
            }
            return ok;
        }

        private void WriteManifestmbdb()
        {
            // A fixed six-byte header, written ahead of all records even for an empty manifest.
            byte[] data = new byte[] { 0x6D, 0x62, 0x64, 0x62, 0x05, 0x00 };
            Write(data);

            if (!buildEmptydb)
            {
                if (IsCancelled) return;

                WriteCameraRollDomain();
            }
        }

        private const string cameraDomain = "CameraRollDomain";

        /// <summary>
        /// A failure while loading or querying the photo database, or while writing a photo
        /// record, is logged and rethrown, so the build fails and the file is removed.
        /// </summary>
        private void WriteCameraRollDomain()
        {
            // The domain root, Media and Media/DCIM directory records come first, ahead of any
            // entry below them; they carry the current time and no properties.
            WriteMbdbDirNode(cameraDomain, string.Empty, MbdbProtectionClass.Link, 0x41C9); // 040711
            WriteMbdbDirNode(cameraDomain, "Media", MbdbProtectionClass.Link, 0x41E8); // 040750
            WriteMbdbDirNode(cameraDomain, "Media/DCIM", MbdbProtectionClass.Link, 0x41E8); // 040750

            if (IsCancelled) return;

            // Support files from PhotoData, PhotoStreamsData and the hidden DCIM folders, each
            // recorded under Media with no properties; entries with no name are skipped.
            IList<IFileSystemInfo> thumbs = GetPhotoDataFiles();
            foreach (IFileSystemInfo item in thumbs)
            {
                if (IsCancelled) return;

                if (!string.IsNullOrEmpty(item.FullName))
                {
                    WriteMbdbFileNode(cameraDomain, "Media", item, 0);
                }
            }

            if (IsCancelled) return;

            // Each folder found under DCIM becomes a directory record below Media.
            IList<string> dirs = GetCameraRollDomainDirs();
            foreach (string item in dirs)
            {
                if (IsCancelled) return;

                WriteMbdbDirNode(cameraDomain, UnixPath.Combine("Media", item), MbdbProtectionClass.Link, 0x41ED); // 040755
            }

            try
            {
                string dbRebuildUuid = string.Empty;
                IList<CameraDB.PhotoInfo> photos = null;
                // Version.CompareTo makes 8.2 false and 8.3 or 9.0 true; when true, each photo's
                // times are read from its file on the device instead of from the database.
                bool useFileTime = (device.Info.ProductVersion.CompareTo(new Version(8, 3)) >= 0);
                object resLock = device.GetResLock(AMDeviceResKey.Photo);
                System.Threading.Monitor.Enter(resLock);
                try
                {
                    object resLock2 = device.GetResLock(AMDeviceResKey.Photo);
                    System.Threading.Monitor.Enter(resLock2);
                    try
                    {
                        // forceReload is true, so the database is downloaded again on every build.
                        // The rebuild uuid and the photo list are both read inside the using
                        // block, before the reader closes.
                        CameraDBLoadTask task = new CameraDBLoadTask(device, true, null, null);
                        if (ExecuteTask(task))
                        {
                            using (CameraDB db = task.CameraDB)
                            {
                                // If the download left no file, photos stays null and no photo
                                // records follow.
                                if (db.Exists)
                                {
                                    dbRebuildUuid = db.GetRebuildUuid();

                                    photos = db.QueryCameraPhotos();
                                }
                            }
                        }
                    }
                    finally
                    {
                        System.Threading.Monitor.Exit(resLock2);
                    }
                }
                finally
                {
                    System.Threading.Monitor.Exit(resLock);
                }
                if (photos != null)
                {
                    foreach (CameraDB.PhotoInfo photo in photos)
                    {
                        if (IsCancelled) return;

                        WriteMbdbCameraRollFileNode(cameraDomain, "Media", photo, dbRebuildUuid, useFileTime);
                    }
                }
            }
            catch (Exception ex) 
            {
                Loger.Write("Build CameraRollDB Files Error: ", ex);    
                throw;
            }

            if (IsCancelled) return;
        }

        /// <summary>
        /// Writes one file record for a photo, then its properties. Database times are used by
        /// default. When useFileTime is on and the device returns file info, all three times come
        /// from the file; otherwise the access time stays default and WriteMbdbFileNode replaces it
        /// with the modify time.
        /// </summary>
        private void WriteMbdbCameraRollFileNode(string domain, string suffix, CameraDB.PhotoInfo photo, string dbRebuildUuid, bool useFileTime)
        {
            string path = UnixPath.Combine(photo.directory, photo.filename);

            DateTime accessTime = default(DateTime);
            DateTime modifyTime = photo.TimeModified;
            DateTime createTime = photo.TimeCreated;

            if (useFileTime)
            {
                IFileSystemInfo fileInfo = device.FileService.GetFileInfo(path);
                if (fileInfo != null)
                {
                    accessTime = fileInfo.LastAccessTime;
                    modifyTime = fileInfo.LastWriteTime;
                    createTime = fileInfo.CreationTime;
                }
            }

            // Seven properties are always written below, and trashed and location each add one; a
            // trashed photo with location data gives 9. The count must match, because the record's
            // last byte tells a reader how many property records follow.
            int count = 7;
            if (photo.trashed > 0)
            {
                count ++;
            }
            if (photo.locationdata != null)
            {
                count ++;
            }

            WriteMbdbFileNode(domain, UnixPath.Combine(suffix, path),
                                accessTime,
                                modifyTime,
                                createTime,
                                (ulong)photo.filesize,
                                0x81A4, // : 0100644  
                                MbdbProtectionClass.Protection3,
                                count
                                );

            // Integer values take the object overload and come out as little-endian bytes, unlike
            // the big-endian record fields; the ushort cast makes each value two bytes. A null
            // string, such as a missing original file name, is written as the 0xFFFF marker.
            WriteMbdbPropertyNode("com.apple.assetsd.assetType", (ushort)photo.assetype);

            WriteMbdbPropertyNode("com.apple.assetsd.avalanche.type", (ushort)0x0000);

            WriteMbdbPropertyNode("com.apple.assetsd.UUID", GuidHelper.GetBytes(CameraDB.GuidFrom(photo.uid)));

            WriteMbdbPropertyNode("com.apple.assetsd.dbRebuildUuid", dbRebuildUuid);

            WriteMbdbPropertyNode("com.apple.assetsd.originalFilename", photo.originfilename);

            WriteMbdbPropertyNode("com.apple.assetsd.addedDate", new NSPropertyList(photo.TimeAdded).ToPlist());

            WriteMbdbPropertyNode("com.apple.assetsd.customCreationDate", new NSPropertyList(photo.TimeCreated).ToPlist());

            if (photo.trashed > 0)
            {
                WriteMbdbPropertyNode("com.apple.assetsd.trashed", (ushort)photo.trashed);
            }
            if (photo.locationdata != null)
            {
                WriteMbdbPropertyNode("com.apple.assetsd.customLocation", photo.locationdata);// data
            }
        }

        /// <summary>
        /// Adds each entry's FullName in the collection's order.
        /// </summary>
        private void AddDirs(IList<string> dirs, ICollection<IFileSystemInfo> files)
        {
            foreach (IFileSystemInfo item in files)
            {
                dirs.Add(item.FullName);
            }
        }
        
        /// <summary>
        /// Lists folders under DCIM; their names are joined below Media by the caller.
        /// </summary>
        private IList<string> GetCameraRollDomainDirs()
		{
            List<string> dirs = new List<string>();

            ICollection<IFileSystemInfo> files = device.FileService.GetFilesInfo(this, "DCIM", AFCFileType.Folder, false);
            AddDirs(dirs, files);
            
            return dirs;
		}

        /// <summary>
        /// Gathers entries in a fixed order: the PhotoData folder itself, its contents (passing
        /// Sync to the service), the PhotoStreamsData folder and its contents, then the contents of
        /// DCIM/.MISC and DCIM/.THMB. A top folder the service does not return is left out, and on
        /// cancel the list gathered so far is returned.
        /// </summary>
        private IList<IFileSystemInfo> GetPhotoDataFiles()
        {
            List<IFileSystemInfo> files = new List<IFileSystemInfo>();

            AFCDirectoryInfo dirInfo = device.FileService.GetDirectoryInfo("PhotoData");
            if (dirInfo != null)
            {
                files.Add(dirInfo);
            }

            if (IsCancelled) return files;

            ICollection<IFileSystemInfo> collection = device.FileService.GetFilesInfo(this, "PhotoData", AFCFileType.File | AFCFileType.Folder, "Sync", true);
            files.AddRange(collection);

            if (IsCancelled) return files;

            dirInfo = device.FileService.GetDirectoryInfo("PhotoStreamsData");
            if (dirInfo != null)
            {
                files.Add(dirInfo);
            }

            if (IsCancelled) return files;

            collection = device.FileService.GetFilesInfo(this, "PhotoStreamsData", AFCFileType.File | AFCFileType.Folder, true);
            files.AddRange(collection);

            if (IsCancelled) return files;

            collection = device.FileService.GetFilesInfo(this, "DCIM/.MISC", AFCFileType.File | AFCFileType.Folder, true);
            files.AddRange(collection);

            if (IsCancelled) return files;

            collection = device.FileService.GetFilesInfo(this, "DCIM/.THMB", AFCFileType.File | AFCFileType.Folder, true);
            files.AddRange(collection);

            return files;
        }

		/// <summary>
		/// A directory record with the current local time for all three times, size 0 and no
		/// properties.
		/// </summary>
		private void WriteMbdbDirNode(string domain, string filePath, MbdbProtectionClass protection, int mode)
		{
			DateTime now = DateTime.Now;
            WriteMbdbFileNode(domain, filePath, now, now, now, 0, mode, protection, 0);
		}

		/// <summary>
		/// Folders get mode 0x41ED and the default protection class, files their length and
		/// Protection4; an entry of any other type writes nothing, so no record appears for it.
		/// </summary>
		private void WriteMbdbFileNode(string domain, string suffix, IFileSystemInfo file, int propertyCount)
		{
			string filePath = UnixPath.Combine(suffix, file.FullName);
			if (file.FileType == FileSystemType.Folder)
			{
				WriteMbdbFileNode(domain, filePath, file.LastAccessTime, file.LastWriteTime, file.CreationTime, 0, 0x41ED, default(MbdbProtectionClass), propertyCount); // 040755
			}
			else if (file.FileType == FileSystemType.File)
			{
				WriteMbdbFileNode(domain, filePath, file.LastAccessTime, file.LastWriteTime, file.CreationTime, (ulong)file.GetLength(), 0x81A4, MbdbProtectionClass.Protection4, propertyCount); // : 0100644
			}
		}

        /// <summary>
        /// Writes fields in this order: domain, path, a null string (0xFFFF), the data hash (0xFFFF
        /// when none), another null string, then big-endian mode (2 bytes), four zero bytes, the
        /// record id, two fixed 501 values, the modify, access and creation times as 32-bit values
        /// from ToEpoch1970, a 64-bit size, and one byte each for protection class and property
        /// count.
        /// </summary>
        private void WriteMbdbFileNode(string domain, string filePath, DateTime accessTime, DateTime modifyTime, DateTime createTime, ulong fileSize, int mode, MbdbProtectionClass protectionClass, int propertyCount, byte[] dataHash = null)
		{
            WriteString(domain);
            WriteString(filePath);
            WriteString(null);
            WriteData(dataHash);

            // Pre-increment, so ids run 1, 2, 3 across the whole file in write order.
            uint linkNo = ++maxNodeId;

            WriteString(null);
            Write(BEBitConverter.GetBytes((ushort)mode));
            Write(BEBitConverter.GetBytes(0u));
            Write(BEBitConverter.GetBytes(linkNo));
            Write(BEBitConverter.GetBytes((uint)501)); // uid
            Write(BEBitConverter.GetBytes((uint)501)); // gid
            // An unset access time falls back to the modify time.
            if (accessTime == default(DateTime))
                accessTime = modifyTime;
            Write(BEBitConverter.GetBytes((uint)(modifyTime.ToEpoch1970())));
            Write(BEBitConverter.GetBytes((uint)(accessTime.ToEpoch1970())));
            Write(BEBitConverter.GetBytes((uint)(createTime.ToEpoch1970())));
            Write(BEBitConverter.GetBytes(fileSize));
            Write((byte)protectionClass);
            // The byte cast would wrap counts above 255; the largest count written here is 9.
            Write((byte)propertyCount);
		}

        /// <summary>
        /// Writes each property through the object overload and stops on cancel; a null array
        /// writes nothing.
        /// </summary>
        private void WriteMbdbPropertiesNode(MBFileRecord.Property[] properties)
        {
            if (properties != null)
            {
                foreach (MBFileRecord.Property item in properties)
                {
                    if (IsCancelled) return;

                    WriteMbdbPropertyNode(item.Name, item.Value);
                }
            }
		}

        /// <summary>
        /// Converts a boxed value to bytes: a byte as one byte, short, int, ushort and uint
        /// little-endian, strings as UTF-8 and Guids through GuidHelper. Anything else, including
        /// null or a long, becomes null and is written as the 0xFFFF marker.
        /// </summary>
        private void WriteMbdbPropertyNode(string propertyName, object value)
        {
            byte[] data;
            if (value is byte)
            {
                data = new byte[1] { (byte)value };
            }
            else if (value is short)
			{
                data = LEBitConverter.GetBytes((short)value);
            }
            else if (value is int)
            {
                data = LEBitConverter.GetBytes((int)value);
            }
			else if (value is ushort)
			{
                data = LEBitConverter.GetBytes((ushort)value);
			}
			else if (value is uint)
			{
                data = LEBitConverter.GetBytes((uint)value);
			}
            else if (value is string)
            {
                data = Encoding.UTF8.GetBytes((string)value);
            }
            else if (value is Guid)
            {
                data = GuidHelper.GetBytes((Guid)value);
            }
            else
            {
                data = null;
            }

            this.WriteMbdbPropertyNode(propertyName, data);
        }

        /// <summary>
        /// A null name writes neither the name nor the value.
        /// </summary>
        private void WriteMbdbPropertyNode(string propertyName, byte[] value)
        {
            if (propertyName != null)
            {
                WriteString(propertyName);
                WriteData(value);
            }
        }

        private void Write(byte[] data)
        {
            writer.Write(data);
        }

        private void Write(byte data)
        {
            writer.Write(data);
        }

        /// <summary>
        /// Writes a big-endian ushort length, then the bytes. Lengths are capped at 0xFFFE so that
        /// 0xFFFF stays free to mean null; a 70000-byte value is written as 0xFFFE followed by its
        /// first 65534 bytes.
        /// </summary>
        private void WriteData(byte[] value)
        {
            if (value != null)
            {
                int count = Math.Min(0xFFFE, value.Length);
                writer.Write(BEBitConverter.GetBytes((ushort)count));
                writer.Write(value, 0, count);
            }
            else
            {
                writer.Write(BEBitConverter.GetBytes((ushort)0xFFFF));
            }
        }

        /// <summary>
        /// Same framing for UTF-8 text: an empty string writes length 0, while null writes 0xFFFF.
        /// </summary>
        private void WriteString(string value)
        {
            if (value != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(value);
                int count = Math.Min(0xFFFE, data.Length);
                writer.Write(BEBitConverter.GetBytes((ushort)count));
                writer.Write(data, 0, count);
            }
            else
            {
                writer.Write(BEBitConverter.GetBytes((ushort)0xFFFF));
            }
        }
    }
}
