/*
 * Scans the phone's file system in the background and builds the video folder tree from files with
 * known video extensions. Load starts an AsyncTask that runs LoadMovies. LoadMovies clears the
 * folder list, opens a file-system handle, walks every directory below the root through
 * LoadFilesRecursive, and records the outcome in syncState and syncVersion. Camera directories
 * merge into one shared camera folder, and every other directory gets its own folder. Only loading
 * is supported; ClearAll, PrepareSave and the Save overloads throw NotSupportedException.
 */
using System;
using System.IO;

using ZALRELIN.Device;
namespace ZALRELIN.Device.Symbian
{
    internal class MovieManager : IVideoManager, IMobilePageReadSync, IMobileResManager
    {
        /// <summary>
        /// Lowercase extensions without the dot, matched exactly by IsSupported.
        /// </summary>
        private static string[] supportFileExtensions = new string[]{
                                                             "mp4",
                                                             "m4v",
                                                            "3gp",
                                                            "mpeg",
                                                            "mpeg",
                                                            "mpg",
                                                            "avi",
                                                            "mov",
                                                            "asf",
                                                            "wmv",
                                                            "vob",
                                                            "mkv",
                                                            "flv",
                                                            "3g2",
                                                        };
        private SyncState syncState;
        /// <summary>
        /// Raised by one after every LoadMovies run, whether the run succeeded or failed.
        /// </summary>
        private int syncVersion;

        private MovieFolderList folderList;
        private FileManager fileManager;

        public MovieManager(FileManager fileManager)
        {
            this.fileManager = fileManager;
            this.folderList = new MovieFolderList(this);
            this.syncState = SyncState.Empty;
        }

        #region IMobileSync Members

        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return Load(50, null, callback, userState);
        }

        public IAsyncTask Load(int pageSize, SyncPageReadHandler pageCompleted, SyncCompletedHandler completed, object userState)
        {
            // The state switches to Loading before the task starts, so readers see Loading at
            // once. LoadMovies later replaces it with Loaded or LoadFailed.
            syncState = SyncState.Loading;
            AsyncTask task = new AsyncTask(new AsyncTaskWorkCallback(LoadMovies), null, completed, userState);
            task.Start();
            return task;
        }

        private bool LoadMovies(AsyncTask task, object userState)
        {
            // The lock serializes overlapping loads, so two scans cannot clear and fill folderList
            // at the same time.
            lock (this)
            {
                // The C# literal is two backslashes, the root that the recursive walk starts from.
                string videoPath = "\\\\";
                // Earlier results are dropped first, so each load rebuilds the folder tree from
                // scratch.
                folderList.ListClear();
                IntPtr hFileSystem = fileManager.OpenFileSystem();
                try
                {
                    if (hFileSystem != IntPtr.Zero)
                    {
                        LoadFilesRecursive(videoPath, hFileSystem);
                        syncState = SyncState.Loaded;
                    }
                    else
                    {
                        syncState = SyncState.LoadFailed;
                    }
                }
                catch (Exception e)
                {
                    syncState = SyncState.LoadFailed;
                    System.Diagnostics.Trace.WriteLine(e.Message);
                    System.Diagnostics.Trace.WriteLine(e.StackTrace);
                }
                finally
                {
                    // The handle is closed in finally, so an exception during the walk does not
                    // leave it open.
                    fileManager.CloseFileSystem(hFileSystem);
                }
                syncVersion++;
            }
            return syncState == SyncState.Loaded;
        }

        /// <summary>
        /// 递归加载文件
        /// </summary>
        internal void LoadFilesRecursive(string parentPath, IntPtr fsHanlde)
        {
            // The walk is depth-first: a subfolder's files are added before the walk descends into
            // it. The files of parentPath itself are not read here; the caller one level up reads
            // them. As a result, files lying directly in the root are never listed.
            IDeviceFileInfo[] folders = fileManager.GetDirectories(parentPath, fsHanlde);

            foreach (IDeviceFileInfo iFolder in folders)
            {
                string path = iFolder.Path;

                MediaFolderCategory category = GetFolderType(path);
                IVideoFolder folder;
                if (category == MediaFolderCategory.Camera)
                {
                    folder = folderList.FindCameraFolder();
                    if (folder == null)
                    {
                        // A new camera folder is cut back to its first three path segments. For
                        // example, \\E:\Videos\Camera\Sub splits into E:, Videos, Camera and Sub,
                        // becoming \\E:\Videos\Camera named Camera. Deeper camera directories then
                        // reuse this folder through FindCameraFolder.
                        string destPath = path;
                        string[] paths = destPath.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
                        if (paths.Length > 3)
                            destPath = @"\\" + string.Join("\\", paths, 0, 3);

                        folder = folderList.AddFolder(Path.GetFileName(destPath), destPath, category);
                    }
                }
                else
                {
                    // For other categories, AddFolder returns an existing folder with the same
                    // path if there is one.
                    folder = folderList.AddFolder(iFolder, category);
                }

                IDeviceFileInfo[] files = fileManager.GetFiles(path, fsHanlde);
                foreach (IDeviceFileInfo iFile in files)
                {
                    // A file is kept only when it is not a folder, carries the Readonly attribute,
                    // has a length above zero and has a supported extension.
                    if (iFile.IsFolder || ((iFile.FileAttributes & FileAttribute.Readonly) != FileAttribute.Readonly))
                        continue;

                    if (iFile.Length <= 0) //Empty file
                        continue;

                    if (!IsSupported(iFile.Name))
                        continue;
                    
                    System.Diagnostics.Trace.WriteLine("Symbian Video:" + iFile.Path);
                    // The cast holds because both branches above obtain the folder from this
                    // manager's MovieFolderList, which creates only MovieFolder objects.
                    IVideo movie = ((MovieFolder)folder).Items.AddMovie(iFile, fileManager);
                    movie.AcceptChanges();
                }
                // Folders that hold movies are accepted, and empty ones get RejectChanges. For the
                // shared camera folder, the count includes movies from every camera directory
                // visited so far.
                if (folder.Items.Count > 0)
                    folder.AcceptChanges();
                else
                    folder.RejectChanges();

                LoadFilesRecursive(iFolder.Path, fsHanlde);
            }
        }

        internal static bool IsSupported(string fileName)
        {
            // Example: Clip.MP4 gives mp4 and matches, so the check ignores the case of the
            // extension.
            string ext = Path.GetExtension(fileName).TrimStart('.').ToLower();
            return Array.Exists<string>(MovieManager.supportFileExtensions, delegate(string item) { return item == ext; });
        }

        private MediaFolderCategory GetFolderType(string folderName)
        {
            // The checks run in order, so a folder ending in \download is Other even under a
            // camera path. The EndsWith and Contains tests are case-sensitive.
            if (folderName.EndsWith(@"\download"))
                return MediaFolderCategory.Other;

            // Because of the trailing backslash, the camera directory itself (\\E:\Videos\Camera)
            // is User. Only paths below it, such as \\E:\Videos\Camera\Sub, are Camera.
            string cameraName = @"\Videos\Camera\";
            if (folderName.Contains(cameraName))
                return MediaFolderCategory.Camera;

            cameraName = @"\Videos\照相\";
            if (folderName.Contains(cameraName))
                return MediaFolderCategory.Camera;

            return MediaFolderCategory.User;
        }
        #endregion

        #region IVideoManager Members

        public FileManager FileManager
        {
            get { return fileManager; }
        }

        public IVideoFolderList Folders
        {
            get { return folderList; }
        }

        public int VideoCount
        {
            get
            {
                // Sums the item counts of all folders at the time of the call.
                int total = 0;
                foreach (MovieFolder folder in folderList)
                {
                    total += folder.Items.Count;
                }
                return total;
            }
        }

        #endregion

        #region IMobileSync Members


        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public MobileSyncSupports SyncSupports
        {
            get
            {
                // Only SyncLoad is advertised, in line with the NotSupportedException thrown by
                // the clear and save members below.
                return MobileSyncSupports.SyncLoad;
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
        #endregion
        #region IMediaCapacitability Members

        public MediaCapacitability Capacitabilities
        {
            get
            {
                return MediaCapacitability.Camera | MediaCapacitability.Recorder;
            }
        }

        #endregion
        #region IMobileReadSync Members

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }
        #endregion

        #region IVideoManager Members


        public IFavoriteFolders Favorites
        {
            get { return null; }
        }

        #endregion
        #region IMobileResManager Members

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            throw new NotSupportedException();
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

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
