using System;
using System.Collections.Generic;
using System.IO;
using System.Data.SQLite;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Writes the manifest as a Manifest.db database (devices from iOS 10 on): one Files row per
    /// record (file id, domain, relative path, kind flags and the archived properties), in the
    /// order MbdbFileBuildTask writes its records: the camera roll's folders, the photo data
    /// files, the DCIM folders, then one row per camera-roll asset.
    /// </summary>
    internal class MdbFileBuildTask : AsyncTask
    {
        private const string cameraDomain = "CameraRollDomain";

        private AMDevice device;
        private IMutableFileInfo manifestDbFileInfo;
        private bool buildEmptydb;
        private SqliteHelper db;

        public MdbFileBuildTask(AMDevice device, IMutableFileInfo manifestDbFileInfo, bool buildEmptydb)
        {
            this.device = device;
            this.manifestDbFileInfo = manifestDbFileInfo;
            this.buildEmptydb = buildEmptydb;
        }

        /// <summary>
        /// The database is built in a temporary file and then copied into the manifest. On any
        /// error the half-written manifest is deleted before the rethrow.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            string tempPath = Path.GetTempFileName();
            Loger.WriteLine("Build Mdb Start", LogLevel.Normal);
            try
            {
                using (db = new SqliteHelper(tempPath))
                {
                    db.ExecuteNonQuery("CREATE TABLE Files (fileID TEXT PRIMARY KEY, domain TEXT, relativePath TEXT, flags INTEGER, file BLOB)");
                    db.ExecuteNonQuery("CREATE INDEX FilesDomainIdx ON Files(domain)");
                    db.ExecuteNonQuery("CREATE INDEX FilesRelativePathIdx ON Files(relativePath)");
                    db.ExecuteNonQuery("CREATE INDEX FilesFlagsIdx ON Files(flags)");
                    db.ExecuteNonQuery("CREATE TABLE Properties (key TEXT PRIMARY KEY, value BLOB)");
                    if (!buildEmptydb && !IsCancelled)
                    {
                        WriteCameraRollDomain();
                    }
                }
                SQLiteConnection.ClearAllPools();
                using (Stream source = File.OpenRead(tempPath))
                using (Stream stream = manifestDbFileInfo.Create(FileOptions.SequentialScan))
                {
                    source.CopyTo(stream);
                }
                Loger.WriteLine("Build Mdb Finished.", LogLevel.Normal);
                return true;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("Build Mdb Error: ", ex);
                manifestDbFileInfo.Delete();
                throw;
            }
            finally
            {
                File.Delete(tempPath);
            }
        }

        private void Write(MBFileRecord record)
        {
            db.ExecuteNonQuery("INSERT OR REPLACE INTO Files (fileID, domain, relativePath, flags, file) VALUES (@id, @domain, @path, @flags, @file)",
                new SQLiteParameter("@id", record.Key),
                new SQLiteParameter("@domain", record.Domain),
                new SQLiteParameter("@path", record.Path),
                new SQLiteParameter("@flags", (int)record.FileType),
                new SQLiteParameter("@file", record.GetProperties()));
        }

        private void WriteCameraRollDomain()
        {
            foreach (string dir in new string[] { string.Empty, "Media", "Media/DCIM" })
            {
                Write(MBFileRecord.CreateDir(null, null, cameraDomain, dir));
            }

            foreach (IFileSystemInfo item in GetPhotoDataFiles())
            {
                if (IsCancelled) return;

                string path = UnixPath.Combine("Media", item.FullName);
                if (item.FileType == FileSystemType.Folder)
                {
                    Write(MBFileRecord.CreateDir(item as IDirectoryInfo, null, cameraDomain, path));
                }
                else if (item.FileType == FileSystemType.File && item is IFileInfo)
                {
                    Write(MBFileRecord.CreateFile((IFileInfo)item, null, cameraDomain, path, false));
                }
            }

            foreach (IFileSystemInfo item in device.FileService.GetFilesInfo(this, "DCIM", AFCFileType.Folder, false))
            {
                if (IsCancelled) return;

                Write(MBFileRecord.CreateDir(item as IDirectoryInfo, null, cameraDomain, UnixPath.Combine("Media", item.FullName)));
            }

            try
            {
                CameraDBLoadTask task = new CameraDBLoadTask(device, true, null, null);
                if (ExecuteTask(task))
                {
                    using (CameraDB cameraDB = task.CameraDB)
                    {
                        if (cameraDB.Exists)
                        {
                            string dbRebuildUuid = cameraDB.GetRebuildUuid();
                            foreach (CameraDB.PhotoInfo photo in cameraDB.QueryCameraPhotos())
                            {
                                if (IsCancelled) return;

                                string path = UnixPath.Combine("Media", UnixPath.Combine(photo.directory, photo.filename));
                                Write(MBFileRecord.CreateCameraPhoto(cameraDomain, path, photo, dbRebuildUuid));
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.Write("Build CameraRollDB Files Error: ", ex);
                throw;
            }
        }

        /// <summary>
        /// The photo data and photo stream folders with their contents (the Sync folder left
        /// out), and the contents of DCIM/.MISC and DCIM/.THMB.
        /// </summary>
        private IList<IFileSystemInfo> GetPhotoDataFiles()
        {
            List<IFileSystemInfo> files = new List<IFileSystemInfo>();
            AFCFileService fileService = device.FileService;
            files.Add(fileService.GetDirectoryInfo("PhotoData"));
            files.AddRange(fileService.GetFilesInfo(this, "PhotoData", AFCFileType.File | AFCFileType.Folder, "Sync", true));
            files.Add(fileService.GetDirectoryInfo("PhotoStreamsData"));
            files.AddRange(fileService.GetFilesInfo(this, "PhotoStreamsData", AFCFileType.File | AFCFileType.Folder, true));
            files.AddRange(fileService.GetFilesInfo(this, "DCIM/.MISC", AFCFileType.File | AFCFileType.Folder, true));
            files.AddRange(fileService.GetFilesInfo(this, "DCIM/.THMB", AFCFileType.File | AFCFileType.Folder, true));
            return files;
        }
    }
}
