/*
 * Lists a backup's photo albums and finds them by category or by path. PhotoManager fills it while
 * loading, and adding a folder through Add throws NotSupportedException.
 */
namespace ZALRELIN.Device.iTunesBackupDevice
{
    using System;
    using System.IO;

    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager photoManager;
        internal PhotoFolderList(PhotoManager owner)
        {
            this.photoManager = owner;
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get
            {
                return this.CameraFolder;
            }
        }

        public PhotoFolder CameraFolder
        {
            get
            {
                // Returns the first folder whose category is Camera, or null. Because
                // PhotoFolder.Assign maps unknown album categories to Camera, this can be such an
                // album if it comes first.
                foreach(PhotoFolder folder in this)
                {
                    if(folder.Category == MediaFolderCategory.Camera)
                    {
                        return folder;
                    }
                }
                return null;
            }
        }

        public PhotoFolder LibraryFolder
        {
            get
            {
                // Returns the first Library folder, or null when none is loaded;
                // PhotoManager.LibraryPhotoCount relies on it.
                foreach(PhotoFolder folder in this)
                {
                    if(folder.Category == MediaFolderCategory.Library)
                    {
                        return folder;
                    }
                }
                return null;
            }
        }

        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            throw new NotSupportedException("IOS Folder not Support Add");
        }

        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder folder in this)
            {
                // Case-insensitive match on the folder path, which is its id as a string, so
                // Find("7") returns the folder with id 7.
                if (string.Compare(folder.Path, path, true) == 0)
                {
                    return folder;
                }
            }
            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return this.Find(path);
        }

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get { return base[index]; }
        }

        void IPhotoFolderList.Clear()
        {
            base.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return base.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
    }
}
