/*
 * Builds the photo view from backed-up files: PhotoManager owns one PhotoFolderList and one
 * FavoriteFolders, both created with the manager as owner. Loading goes through OnLoad to
 * LoadPhoto, which asks the device's FileManager for FileRecord entries and keeps those whose
 * local file has a supported image extension. LoadPhoto then groups them by the directory of their
 * device path and creates one folder per group, with a Photo for each record. Counts are computed
 * on demand from the folder list, and both Save overloads and ClearAll throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;
using System.Xml.XPath;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksums;
using System.Drawing.Imaging;
using ZALRELIN.Common;
using ZALRELIN.Common.Parsers.Xml;
using ZALRELIN.Common.Service;
using ZALRELIN.Device.Backup;


namespace ZALRELIN.Device.BlackBerryBackupDevice
{
    internal class PhotoManager
        : ReadSync,
        IPhotoManager,
        IMobileListSync
    {
        private BlackBerryDevice device;
        private PhotoFolderList folderList;
        private FavoriteFolders favorites;
        /// <summary>
        /// Lower-case extensions without dots that LoadPhoto accepts. Extensions are lower-cased
        /// before matching, so JPG and Jpg also pass.
        /// </summary>
        private List<string> supportExt = new List<string> {"jpg","jpeg","gif","png","bmp","wbmp","tif","tiff"};
        /// <summary>
        /// Extension list published through SupportFileExtensions; unlike supportExt, it starts
        /// with "*".
        /// </summary>
        private static string[] supportFileExtensions = new string[]{"*", "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff"};

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return folderList; }
        }

        IFavoriteFolders IFavoriteManager.FavoriteFolders
        {
            get { return favorites; }
        }

        public PhotoFolderList Folders
        {
            get { return folderList; }
        }

        public FavoriteFolders Favorites
        {
            get { return favorites; }
        }

        public PhotoManager(BlackBerryDevice device)
        {
            this.device = device;
            folderList = new PhotoFolderList(this);
            favorites = new FavoriteFolders(this);
        }

        /// <summary>
        /// Sum of photo counts over all folders, recomputed on each read.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                int count = 0;
                foreach (PhotoFolder each in folderList)
                {
                    count += each.Items.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// 0 when no Library folder exists. LoadPhoto only creates General and Camera folders, so
        /// this stays 0 unless a Library folder is added through Folders.Add.
        /// </summary>
        public int LibraryPhotoCount
        {
            get
            {
                int count = 0;
                PhotoFolder libPhotoFolder = folderList.LibraryFolder;
                if (libPhotoFolder != null)
                {
                    count = libPhotoFolder.Items.Count;
                }
                return count;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get { return favorites; }
        }

        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }

        public IEncodeParams EncodeParams
        {
            get
            {
                return null;
            }
        }

        public BlackBerryDevice Device
        {
            get { return device; }
        }


        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Read | MediaCapacitability.Delete | MediaCapacitability.ChangeAttributes;
            }
        }

        public void MarkNeedClearAll(bool needClear)
        {
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        private void LoadFavoriteFolders()
        {
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return LoadPhoto();
        }

        /// <summary>
        /// Rebuilds folders from scratch: the folder list is cleared and syncState set to
        /// Downloading first, and DownloadSucceeded is set only after every folder is built. If
        /// LoadContent returns null or no record passes the filters, the list stays empty and the
        /// load still succeeds.
        /// </summary>
        protected bool LoadPhoto()
        {
            folderList.ListClear();
            syncState = SyncState.Downloading;
            FileRecord[] records = this.Device.FileManager.LoadContent<FileRecord>();
            Dictionary<string, List<FileRecord>> folders = new Dictionary<string, List<FileRecord>>();
            if (records != null)
            {

                foreach (var record in records)
                {
                    // A record is skipped when its local path is empty, has no extension, or has a
                    // lower-cased extension not in supportExt; photo.JPG passes as jpg, while
                    // notes.txt and README are skipped.
                    if (string.IsNullOrEmpty(record.LocalPath))
                        continue;

                    string fileExe = Path.GetExtension(record.LocalPath).Trim('.').ToLower();
                    if (string.IsNullOrEmpty(fileExe))
                        continue;

                    if (!supportExt.Contains(fileExe))
                        continue;

                    // Grouping uses the device-side Path, not LocalPath, so records under the same
                    // device directory share one folder. A null directory, which GetDirectoryName
                    // returns for a null path, makes the dictionary throw ArgumentNullException.
                    string path = Path.GetDirectoryName(record.Path);
                    if (!folders.ContainsKey(path))
                        folders.Add(path, new List<FileRecord>() { record });
                    else
                    {
                        folders[path].Add(record);
                    }
                }
            }
            if (folders.Count > 0)
            {
                // Photo ids start at 1 and run across all folders in this load, separately from
                // the folder ids that PhotoFolderList assigns. Two records in Pictures/Camera and
                // one in Pictures/Other give photos 1 and 2 in a Camera folder and photo 3 in a
                // General folder.
                int id = 0;
                foreach (var pair in folders)
                {

                    MediaFolderCategory category = MediaFolderCategory.General;
                    // Only a last path segment equal to camera, ignoring case, makes a Camera
                    // folder; every other folder is General.
                    if (Path.GetFileName(pair.Key).ToLower() == "camera")
                    {
                        category = MediaFolderCategory.Camera;
                    }

                    PhotoFolder folder = folderList.Add(pair.Key, category);
                    foreach (var record in pair.Value)
                    {
                        // Name, creation time and size come from the local file. If that file no
                        // longer exists, FileInfo.Length throws FileNotFoundException, and the
                        // load stops with the folder list partly filled and syncState still
                        // Downloading.
                        var nxF = new FileInfo(record.LocalPath);
                        PhotoInfo photo = new PhotoInfo(++id,
                                                        Path.GetFileNameWithoutExtension(nxF.Name), record.LocalPath,
                                                        nxF.CreationTime, PhotoType.Photo, nxF.Length);
                        Photo pt = new Photo(photo, folder);
                        folder.Items.Add(pt);
                    }
                    folder.Items.AcceptChanges();
                    folder.AcceptChanges();
                }
            }
            syncState = SyncState.DownloadSucceeded;
            return true;
        }

        private void GetPhotos( ref int id, string photoPath)
        {
            if (!Directory.Exists(photoPath))
                return;

            var paths = Directory.GetDirectories(photoPath);
            foreach (var path in paths)
            {
                GetPhotos(ref id, path);
            }
            var files = Directory.GetFiles(photoPath);
            if (files.Length > 0)
            {
                MediaFolderCategory category = MediaFolderCategory.General;
                if (Path.GetFileName(photoPath).ToLower() == "camera")
                {
                    category = MediaFolderCategory.Camera;
                }

                PhotoFolder folder = folderList.Add(photoPath, category);
                foreach (var file in files)
                {
                    if (supportExt.Contains(Path.GetExtension( file).Trim('.').ToLower()))
                    {
                        var nxF = new FileInfo(file);
                        PhotoInfo photo = new PhotoInfo(++id,
                                                        Path.GetFileNameWithoutExtension(nxF.Name), file,
                                                        nxF.CreationTime, PhotoType.Photo, nxF.Length);
                        Photo pt = new Photo(photo, folder);
                        folder.Items.Add(pt);
                    }
                    else
                        Trace.WriteLine("photo unadd path:"+file);
                }
                folder.Items.AcceptChanges();
                folder.AcceptChanges();
            }
        }
    }
}
