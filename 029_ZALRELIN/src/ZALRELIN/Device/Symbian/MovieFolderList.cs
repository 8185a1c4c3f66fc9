/*
 * Keeps the MovieFolder items found by a scan and exposes them through IVideoFolderList, mostly by
 * forwarding to the base list. Folders are looked up by path ignoring case. The directory-entry
 * AddFolder reuses an existing folder with the same path instead of adding a duplicate. The camera
 * folder is the first folder with the Camera category; if none exists, CameraFolder creates one
 * under the card root, reached through the MovieManager passed to the constructor.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    class MovieFolderList : DataItemList<MovieFolder, IVideoFolder>, IVideoFolderList
    {
        private MovieManager movieManager;

        public MovieFolderList(MovieManager movieManager)
        {
            this.movieManager = movieManager;
        }

        public IVideoFolder AddFolder(IDeviceFileInfo fileInfo, MediaFolderCategory category)
        {
            IVideoFolder folder = Find(fileInfo.Path);
            if (folder == null)
            {
                folder = new MovieFolder(fileInfo, category);
                this.Add(folder);
            }
            return folder;
        }

        public IVideoFolder AddFolder(string name, string path, MediaFolderCategory category)
        {
            // No path lookup is done here, so two calls with the same path add two folders. The
            // camera branch in MovieManager checks with FindCameraFolder before calling this.
            IVideoFolder folder = new MovieFolder(name, path, category);
            this.Add(folder);
            return folder;
        }

        public MovieFolder FindCameraFolder()
        {
            foreach (MovieFolder folder in this)
            {
                if (folder.Category == MediaFolderCategory.Camera)
                {
                    return folder;
                }
            }
            return null;
        }

        #region IVideoFolderList Members

        public MovieFolder CameraFolder
        {
            get 
            {
                MovieFolder folder = FindCameraFolder();
                if (folder == null)
                {
                    // The fallback folder is Images\Camera joined to the card root path. It is
                    // accepted at once, so later calls find it instead of creating another.
                    string path = movieManager.FileManager.Device.StorageInfos.Card.RootPath;
                    path = Utilities.PathCombile(path, @"Images\Camera");
                    folder = new MovieFolder("Camera", path, MediaFolderCategory.Camera);
                    this.Add(folder);
                    folder.AcceptChanges();
                }
                return folder;
            }
        }

        IVideoFolder IVideoFolderList.CameraFolder
        {
            get { return this.CameraFolder; }
        }

        IVideoFolder IVideoFolderList.Find(string path)
        {
            return this.Find(path);
        }

        public MovieFolder Find(string path)
        {
            foreach (MovieFolder folder in this)
            {
                // Comparison ignores case, so \\E:\Videos and \\e:\videos match, and the first
                // match in list order wins.
                if (string.Compare(folder.Path, path, true) == 0)
                    return folder;
            }
            return null;
        }

        /// <summary>
        /// Adding by path alone throws NotSupportedException; use one of the AddFolder overloads.
        /// </summary>
        public IVideoFolder Add(string path, MediaFolderCategory category)
        {
            throw new NotSupportedException();
        }

        void IVideoFolderList.Clear()
        {
            this.Clear();
        }

        bool IVideoFolderList.Remove(IVideoFolder value)
        {
            return this.Remove(value);
        }

        void IVideoFolderList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IVideoFolder IVideoFolderList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
