/*
 * Scans a Symbian device's file system for images and groups them into photo folders. Load marks
 * the manager as synchronizing and starts an AsyncTask running LoadPhotos, which clears the folder
 * list, opens a file-system handle, walks the tree with LoadFilesRecursive and closes the handle.
 * During the walk each directory is classified by GetFolderType; camera directories are merged
 * into one camera folder, and others get a folder keyed by path. Matching image files are added to
 * the folder's PhotoList, and SyncState, SyncVersion and PhotoCount report the outcome.
 */
using System;
using System.IO;

using ZALRELIN.Device;
using System.Diagnostics;


namespace ZALRELIN.Device.Symbian
{
    internal class PhotoManager : IPhotoManager
    {
        /// <summary>
        /// Lowercase extensions without the dot, matched by IsSupported after lowercasing the
        /// file's extension.
        /// </summary>
        static string[] supportFileExtensions = new string[] { "jpg", "jpeg", "png", "gif", "bmp", "tif", "tiff", "jpe", "jfif" };

        private SyncState syncState;
        /// <summary>
        /// Incremented after every scan attempt, including failed ones.
        /// </summary>
        private int syncVersion;
        private PhotoFolderList folderList;
        private FileManager fileManager;

        public PhotoManager(FileManager fileManager)
        {
            this.fileManager = fileManager;

            // The folder list gets this manager so that its CameraFolder can reach FileManager and
            // the card root.
            this.folderList = new PhotoFolderList(this);
            this.syncState = SyncState.None;
        }

        #region IDataSync<IPhotoFolder> 成员

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return this.Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            // Set before the task starts, so SyncState reads Synchronizing at once.
            this.syncState = SyncState.Synchronizing;

            AsyncTask work = new AsyncTask(new AsyncTaskWorkCallback(LoadPhotos), null, completed, userState);
            work.Start();
            return work;
        }

        private bool LoadPhotos(AsyncTask task, object userState)
        {
            // The lock keeps overlapping loads from clearing and refilling the folder list
            // together.
            lock (this)
            {
                string deviceFolder = @"\\";

                // The previous folders and their photos are dropped before the walk.
                this.folderList.ListClear();

                IntPtr hFileSystem = this.fileManager.OpenFileSystem();
                try
                {
                    // A zero handle counts as a failed scan, and nothing is walked.
                    if (hFileSystem != IntPtr.Zero)
                    {
                        LoadFilesRecursive(deviceFolder, hFileSystem);
                        this.syncState = SyncState.Synchronized;
                    }
                    else
                    {
                        this.syncState = SyncState.Failed;
                    }
                }
                catch (Exception e)
                {
                    // An exception is traced and marks the scan failed; folders added before it
                    // remain.
                    this.syncState = SyncState.Failed;
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);
                }
                finally
                {
                    // The handle is closed in every outcome.
                    this.fileManager.CloseFileSystem(hFileSystem);
                }

                this.syncVersion++;
            }
            // True only when the whole walk completed.
            return this.syncState == SyncState.Synchronized;
        }

        /// <summary>
        /// Depth-first walk over directories: each folder entry is classified, given a PhotoFolder,
        /// filled with its matching files and then recursed into. Entries that are not folders are
        /// skipped together with their subtree.
        /// </summary>
        internal void LoadFilesRecursive(string parentPath, IntPtr fsHanlde)
        {
            IDeviceFileInfo[] dirs = this.fileManager.GetDirectories(parentPath, fsHanlde);
            foreach (IDeviceFileInfo subDir in dirs)
            {
                if (subDir.IsFolder)
                {
                    string folderPath = subDir.Path;
                    IPhotoFolder folder;
                    MediaFolderCategory folderType = GetFolderType(folderPath);
                    if (folderType == MediaFolderCategory.SystemCamera)
                    {
                        // All camera directories share one folder: the first one found creates it,
                        // and later ones reuse it through FindCameraFolder.
                        folder = this.folderList.FindCameraFolder();
                        if (folder == null)
                        {
                            string path = folderPath;
                            // The path is cut to its first three non-empty parts, so nested camera
                            // subfolders collapse to the camera root. Example:
                            // "\\E:\Images\Camera\201001" splits into E:, Images, Camera and
                            // 201001; four parts exceed three, giving "\\E:\Images\Camera" and the
                            // title "Camera".
                            string[] parts = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                            if (parts.Length > 3)
                            {
                                path = @"\\" + string.Join(@"\", parts, 0, 3);
                            }
                            folder = this.folderList.AddFolder(System.IO.Path.GetFileName(path), path, folderType);
                        }
                    }
                    else
                    {
                        // A non-camera folder is reused when its path was already added.
                        folder = this.folderList.AddFolder(subDir, folderType);
                    }

                    // Files are still listed from the real directory, so photos from each camera
                    // subfolder end up in the merged folder.
                    IDeviceFileInfo[] subFiles = this.fileManager.GetFiles(folderPath, fsHanlde);
                    foreach (IDeviceFileInfo file in subFiles)
                    {
                        // Same filter as music: non-empty, read bit set, supported extension.
                        if (!file.IsFolder && (file.FileAttributes & FileAttribute.Readonly) == FileAttribute.Readonly && file.Length > 0
                            && IsSupported(file.Name))
                        {

                            System.Diagnostics.Trace.WriteLine("Symbian Photo:" + file.Path);
                            IPhoto item = ((PhotoFolder)folder).Items.AddPhoto(file, this.fileManager);
                            item.AcceptChanges();
                        }
                    }
                    // Count covers all photos in the folder so far, so a merged camera folder
                    // stays accepted once any of its directories held a photo, while a folder
                    // without photos is rejected.
                    if (((PhotoFolder)folder).Items.Count > 0)
                    {
                        folder.AcceptChanges();
                    }
                    else
                    {
                        folder.RejectChanges();
                    }

                    // recursive sub folders
                    LoadFilesRecursive(subDir.Path, fsHanlde);
                }
            }
        }

        /// <summary>
        /// Example: "IMG.JPG" gives "jpg" and matches; "a.tar.gz" gives "gz" and does not; a name
        /// without an extension gives an empty string, which matches nothing in the list.
        /// </summary>
        internal static bool IsSupported(string fileName)
        {
            string ext = Path.GetExtension(fileName).TrimStart(new char[] { '.' }).ToLower();
            return Array.Exists<string>(supportFileExtensions, delegate(string item) { return item == ext; });
        }


		/// <summary>
		/// Classifies by the full folder path. A path ending in "\download" (case-sensitive) is
		/// Download. Appending a backslash lets the camera rules match the camera folder itself and
		/// anything below it: "\\E:\Images\Camera" becomes "\\E:\Images\Camera\", which contains
		/// "\Images\Camera\". A second localized camera folder name is checked the same way, and
		/// everything else is Others.
		/// </summary>
		private MediaFolderCategory GetFolderType(string folderName)
		{
            #region for English
            if (folderName.EndsWith(@"\download"))
            {
                return MediaFolderCategory.Download;
            }
            #endregion
            string rule = @"\Images\Camera\";
            if ((folderName + @"\").Contains(rule))
            {
                return MediaFolderCategory.SystemCamera;
            }
            rule = @"\Images\照相\";
            if ((folderName + @"\").Contains(rule))
            {
                return MediaFolderCategory.SystemCamera;
            }

			return MediaFolderCategory.Others;
		}

        #endregion


        public IPhotoFolderList Folders
        {
            get
            {
                return this.folderList;
            }
        }

        /// <summary>
        /// Sums photo counts across all folders on each read; there is no cached total.
        /// </summary>
        public int PhotoCount
        {
            get
            {
                int count = 0;
                foreach (PhotoFolder folder in this.folderList)
                {
                    count += folder.Items.Count;
                }
                return count;
            }
        }
        #region IMobileDataSync 成员

        /// <summary>
        /// Exposed for PhotoFolderList, which needs the device storage info to place the camera
        /// folder.
        /// </summary>
        public FileManager FileManager
        {
            get
            {
                return this.fileManager;
            }

        }

        public MobileSyncMethods SupportSyncMethods
        {
            get
            {
                return MobileSyncMethods.Pull;
            }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                return MobileSyncSupports.Picture;
            }
        }

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.IsSupportBatchAddNotification | MediaCapacitability.IsSupportAddNotification;
            }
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

        public SyncState SyncState
        {
            get 
            {
                return this.syncState;
            }
        }

        public int SyncVersion
        {
            get
            {
                return this.syncVersion;
            }
        }

        #endregion

        #region IPhotoManager 成员


        public IFavoriteFolders FavoriteFolders
        {
            get { return null; }
        }

        #endregion

        #region IMobileDataSync 成员


        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The phone's photos are not cleared (ClearAll is not supported), so there is nothing to
        /// mark.
        /// </summary>
        public void MarkNeedClearAll(bool needClear)
        {
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }
        #endregion

        #region IMobileDataSync 成员


        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
