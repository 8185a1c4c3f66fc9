/*
 * Builds the photo view of a backup from the file records in its file manager. LoadPhoto keeps
 * records whose local copy has an image extension, groups them by the directory of their Path,
 * makes one PhotoFolder per directory with a "camera" directory marked as a system folder, and
 * numbers photos from 1 across all folders. The counts are taken from the loaded folders. The
 * favorites list is held alongside but not filled by loading, and saving, clearing and preparing
 * to save throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;
using ZALRELIN.Device.Backup;
using System.Diagnostics;
using System.IO;

namespace ZALRELIN.Device.BlackBerry
{
    class PhotoManager : ReadSync, IPhotoManager, IFavoriteManager
    {
        private BlackBerryDevice device;

        private PhotoFolderList folderList;
        private FavoriteFolders favorites;
        /// <summary>
        /// The list given to callers starts with "*", which the filter list below lacks, so loading
        /// only ever matches the eight named extensions.
        /// </summary>
        static string[] supportFileExtensions = new string[]{"*","jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff" };
        List<string> supportExt = new List<string> { "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff" };


        public PhotoManager(BlackBerryDevice device)
        {
            this.device = device;
            this.folderList = new PhotoFolderList(this);
            this.favorites = new FavoriteFolders(this);
        }

        public PhotoFolderList Folders
        {
            get
            {
                return folderList;
            }
        }

        #region IPhotoManager 成员

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return folderList; }
        }

        IFavoriteFolders Device.IFavoriteManager.FavoriteFolders
        {
            get { return this.favorites; }
        }

        public FavoriteFolders Favorites
        {
            get
            {
                return favorites;
            }
        }
        /// <summary>
        /// Sums every folder's items, while LibraryPhotoCount below counts only the library folder
        /// and gives 0 when there is none.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                int count = 0;
                foreach (var folder in this.folderList)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        public int LibraryPhotoCount
        {
            get
            {
                int cnt = 0;
                var lf = this.folderList.LibraryFolder;
                if (lf != null)
                {
                    cnt = lf.Items.Count;
                }
                return cnt;
            }

        }

        #endregion

        #region IMobileListSync 成员

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        #endregion

        #region IMobileSync 成员

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region IFavoriteManager 成员

        public IFavoriteFolders FavoriteFolders
        {
            get { return this.favorites; }
        }

        #endregion

        #region IMobileResManager 成员

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public void MarkNeedClearAll(bool needClear)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
        #region IPhotoManager 成员

        public string[] SupportFileExtensions
        {
            get
            {
                return supportFileExtensions;
            }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        #endregion

        public BlackBerryDevice Device
        {
            get
            {
                return this.device;
            }
        }

        void LoadFavoriteFolders()
        {

        }

        #region IMediaCapacitability 成员

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Video | MediaCapacitability.File; }
        }

        #endregion
        #region IResource 成员


        /// <summary>
        /// Loading reads only photos; the favorites list is not touched.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return this.LoadPhoto();
        }

        #endregion

        protected bool LoadPhoto()
        {
            // The folder list is emptied and the state set to None before reading, so a reload
            // starts empty and does not look complete while it runs.
            this.folderList.ListClear();
            this.syncState = SyncState.None;

            // With null records no folders are made, and the load still ends Complete and returns
            // true.
            FileRecord[] resourceRecords = this.Device.FileManager.LoadContent<FileRecord>();
            Dictionary<string, List<FileRecord>> folders = new Dictionary<string, List<FileRecord>>();

            if (resourceRecords != null)
            {
                foreach (var item in resourceRecords)
                {
                    // The extension and file facts are taken from LocalPath, so a record without
                    // one is skipped.
                    if (string.IsNullOrEmpty(item.LocalPath))
                    {
                        continue;
                    }
                    // Case and the dot are dropped: "IMG_1.JPG" gives "jpg" and is kept,
                    // "a.jpg.bak" gives "bak" and is not, and a name with no extension gives an
                    // empty string and is not.
                    var ext = Path.GetExtension(item.LocalPath).Trim('.').ToLower();
                    if (!string.IsNullOrEmpty(ext) && this.supportExt.Contains(ext))
                    {
                        // Grouping uses Path, not LocalPath, and the dictionary's keys compare
                        // case-sensitively, so "\store\camera" and "\store\Camera" become two
                        // folders.
                        var folder = Path.GetDirectoryName(item.Path);
                        if (!folders.ContainsKey(folder))
                        {
                            folders.Add(folder, new List<FileRecord>() { item });
                        }
                        else
                        {
                            folders[folder].Add(item);
                        }
                    }
                }

                if (folders.Count > 0)
                {
                    // One counter serves all folders: folders of 3 and 2 photos get ids 1 to 3 and
                    // 4 to 5, in the order the dictionary is walked.
                    int id = 0;
                    foreach (var item in folders)
                    {
                        MediaFolderCategory pc = MediaFolderCategory.None;
                        var FolderName = Path.GetFileName(item.Key);
                        // "Camera" and "CAMERA" also match, because the name is lowered first.
                        if (FolderName.ToLower() == "camera")
                        {
                            pc = MediaFolderCategory.SystemDir;
                        }
                        PhotoFolder photoFolder = this.folderList.Add(item.Key, pc);
                        foreach (var res in item.Value)
                        {

                            // Creation time and size come from the local copy; FileInfo.Length
                            // throws FileNotFoundException when that copy is missing.
                            FileInfo fi = new FileInfo(res.LocalPath);
                            PhotoInfo pInfo = new PhotoInfo(++id, Path.GetFileNameWithoutExtension(fi.Name), res.LocalPath, fi.CreationTime, PhotoType.Photo, fi.Length);
                            Photo photo = new Photo(pInfo, photoFolder);
                            photoFolder.Items.Add(photo);
                        }
                        // Accepting changes after filling marks the loaded photos and the folder
                        // as unchanged.
                        photoFolder.Items.AcceptChanges();
                        photoFolder.AcceptChanges();
                    }
                }
            }
            // Complete is set only after every folder is built.
            syncState = SyncState.Complete;
            return true;
        }

        void GetPhotos(ref int id, string photoPath)
        {
            if (Directory.Exists(photoPath))
            {
                string[] dirs = Directory.GetDirectories(photoPath);
                foreach (string dir in dirs)
                {
                    GetPhotos(ref id, dir);
                }
                string[] subFile = Directory.GetFiles(photoPath);
                if (subFile.Length > 0)
                {
                    MediaFolderCategory pc = MediaFolderCategory.None;
                    string FolderName = Path.GetFileName(photoPath);
                    if (FolderName.ToLower() == "camera")
                    {
                        pc = MediaFolderCategory.SystemDir;
                    }
                    PhotoFolder photoFolder = this.folderList.Add(photoPath, pc);
                    foreach (string file in subFile)
                    {
                        if (supportExt.Contains(Path.GetExtension(file).Trim('.').ToLower()))
                        {
                            FileInfo fi = new FileInfo(file);

                            PhotoInfo pInfo = new PhotoInfo(++id, Path.GetFileNameWithoutExtension(fi.Name), file, fi.CreationTime, PhotoType.Photo, fi.Length);
                            Photo photo = new Photo(pInfo, photoFolder);
                            photoFolder.Items.Add(photo);
                        }
                        else
                        {
                            Trace.WriteLine("photo unadd path:" + file);
                        }
                    }
                    photoFolder.Items.AcceptChanges();
                    photoFolder.AcceptChanges();
                }
            }
        }
    }
}
