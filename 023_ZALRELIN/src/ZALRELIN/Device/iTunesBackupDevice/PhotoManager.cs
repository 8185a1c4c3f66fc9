/*
 * Gives access to the photos and favourite albums of a device backup. It lazily opens one PhotoDB5
 * database from the backup directory's database path and the device version, and shares it with
 * every folder and favourite through GetPhotoDB. Loading clears the folder list. Unless the device
 * is in music mode, it then makes one PhotoFolder per static album, filled with the JPEG and video
 * photos whose files exist in the backup. Favourites are built by FavoriteFolders' own load, not
 * here. Save and ClearAll answer with dummy tasks without touching the backup.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    using Backup;
    using ZALRELIN.Device.iTunesBackupDevice.SmartPhone;
    
    internal class PhotoManager : ReadSync, IPhotoManager, IFavoriteManager
    {
        private iTunesBackupDevice device;

        private IPhotoDB photoDB;
        private PhotoFolderList folderList;
        private FavoriteFolders favorites;
        public PhotoManager(iTunesBackupDevice device)
        {
            this.device = device;
            // Both lists get this manager, so their database lookups reach the shared instance.
            this.folderList = new PhotoFolderList(this);
            this.favorites = new FavoriteFolders(this);
        }

        /// <summary>
        /// The property returns this same static array, so changes to its entries are seen by every
        /// caller.
        /// </summary>
        static string[] supportFileExtensions = new string[] {
             "jpg", "jpeg", "gif", "png", "bmp", "wbmp", "tif", "tiff",
        };

        #region Properties

        IPhotoFolderList IPhotoManager.Folders
        {
            get { return this.folderList; }
        }

        IFavoriteFolders IFavoriteManager.FavoriteFolders
        {
            get { return this.favorites; }
        }

        public PhotoFolderList Folders
        {
            get { return this.folderList; }
        }

        public FavoriteFolders Favorites
        {
            get { return this.favorites; }
        }

        public int PhotoCount
        {
            get
            {
                int i = 0;
                // Sums over all loaded folders; the total is 0 before loading or in music mode.
                foreach (PhotoFolder folder in this.folderList)
                {
                    i += folder.Items.Count;
                }
                return i;
            }
        }

        public int LibraryPhotoCount
        {
            get
            {
                int i = 0;
                // Counts only the first Library folder, or 0 if there is none.
                PhotoFolder folder = this.folderList.LibraryFolder;
                if (null != folder)
                {
                    i = folder.Items.Count;
                }
                return i;
            }
        }

        public IPhotoDB PhotoDB
        {
            get
            {
                // Created on first use and cached, so the backup path and device version are read
                // only once.
                if (null == this.photoDB)
                {
                    this.photoDB = new PhotoDB5(
                        device.BackupDiretoryInfo.PhotoDBFullPath, device.Version);
                }
                return photoDB;
            }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Delete | MobileSyncMethods.Write;
            }
        }

        public IFavoriteFolders FavoriteFolders
        {
            get { return this.favorites; }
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
            get { return null; }
        }

        public iTunesBackupDevice Device
        {
            get { return this.device; }
        }

        #endregion

        /// <summary>
        /// Every folder id maps to the same single database, so the argument is ignored.
        /// </summary>
        /// <summary>
        /// Empties the loaded albums; nothing in the backup is touched.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            // Clears only the in-memory folder list; favourites are left as they are.
            this.folderList.ListClear();
            return new DummyAsyncTask(true, callback, userState);
        }

        /// <summary>
        /// A backup's albums are read only, so nothing is saved.
        /// </summary>
        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        /// <summary>
        /// A backup is only read from, never cleared before a transfer to it.
        /// </summary>
        public void MarkNeedClearAll(bool needClear)
        {
        }

        /// <summary>
        /// folderId is ignored; every folder and favourite gets the same lazily created database.
        /// </summary>
        internal IPhotoDB GetPhotoDB(int folderId)
        {
            return this.PhotoDB;
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Read | MediaCapacitability.Write |
                          MediaCapacitability.Clear | MediaCapacitability.Delete |
                          MediaCapacitability.Update;
            }
        }

        void LoadFavoriteFolders()
        {

        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return LoadPhoto(task);
        }

        protected bool LoadPhoto(AsyncTask task)
        {
            try
            {
                // Cleared first, so a reload, or music mode, leaves no old folders behind.
                this.folderList.ListClear();
                if (Device.IsMusicMode)
                {
                    return true;
                }

                // syncState becomes Loaded only at the end, so an exception leaves it at Loading.
                syncState = SyncState.Loading;

                // Reading the property here creates the database, which lets the loop below use
                // the photoDB field directly.
                IAlbumInfo[] albums = PhotoDB.GetAlbums();
                Dictionary<int, PhotoFolder> dicFolders = new Dictionary<int, PhotoFolder>();
                foreach (IAlbumInfo albumInfo in albums)
                {
                    if (albumInfo.Kind == AlbumKind.Static)
                    {
                        IAlbumInfo folderInfo = albumInfo;
                        PhotoFolder folder = new PhotoFolder(folderInfo);
                        folderList.ListAdd(folder);
                        folder.PhotoManager = this;

                        // Dictionary.Add throws on a repeated album id; the catch turns that into
                        // a false result, and the folders added so far stay in the list.
                        dicFolders.Add(folder.Id, folder);
                        
                        IPhotoInfo[] photos = photoDB.GetPhotos(folder.Id);
                        foreach (IPhotoInfo photoInfo in photos)
                        {
                            string path;
                            // Photos whose backup file path cannot be resolved, or whose file does
                            // not exist, are skipped.
                            path = this.Device.BackupDiretoryInfo.GetPhotoPath(
                                photoInfo.Path);
                            if (null != path && File.Exists(path))
                            {
                                Photo photo;
                                if (photoInfo.Type == PhotoType.JPEG)
                                {
                                    // Only JPEG and video entries become photos; any other type is
                                    // skipped.
                                    photo = new Photo(photoInfo);
                                }
                                else if (photoInfo.Type == PhotoType.Video)
                                {
                                    photo = new CamPhoto(photoInfo);
                                    // A video with no stored size takes the length of its backup
                                    // file.
                                    if (photo.Size <= 0)
                                    {
                                        photo.Size = new FileInfo(path).Length;
                                    }
                                }
                                else
                                {
                                    photo = null;
                                }
                                if (null != photo)
                                {
                                    photo.Path = path;
                                    folder.Items.ListAdd(photo);
                                    // Accepts each photo, then the folder's list, then the folder,
                                    // once all of the folder's photos are added.
                                    photo.AcceptChanges();
                                }
                            }
                        }
                        
                        folder.Items.AcceptChanges();
                        folder.AcceptChanges();
                    }
                }
                syncState = SyncState.Loaded;
                return true;
            }
            catch
            {
                // Any failure, from the database or the file checks, returns false without
                // rethrowing.
                return false;
            }
        }
        
    }
    
}
