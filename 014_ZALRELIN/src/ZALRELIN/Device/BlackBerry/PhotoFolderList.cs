/*
 * Keeps a device's photo folders and hands out folder ids from a counter. Add creates a read-only
 * folder owned by the same PhotoManager and appends it. Each lookup scans in list order and
 * returns the first match or null. The explicit IPhotoFolderList members forward to the typed base
 * list methods.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry
{
    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager photoManager;
        /// <summary>
        /// Holds the last id handed out. Nothing shown lowers it, so Clear and Remove do not make
        /// ids reusable.
        /// </summary>
        private int maxid = 0;

        internal PhotoFolderList(PhotoManager owner)
        {
            this.photoManager = owner;
        }

        #region IPhotoFolderList Members

        public PhotoFolder Add(string path, MediaFolderCategory category)
        {
            // Pre-increment gives the first folder id 1 and the second id 2. The folder is created
            // ReadOnly, and its constructor also adds IsNewAdded.
            PhotoFolder folder = new PhotoFolder(
                photoManager, ++maxid, path, category, MediaAttributes.ReadOnly);
            this.Add(folder);
            return folder;
        }

        IPhotoFolder IPhotoFolderList.Add(string path, MediaFolderCategory category)
        {
            return this.Add(path, category);
        }

        /// <summary>
        /// Returns the first Camera folder in list order, or null. A folder rebound by
        /// PhotoFolder.Assign counts as Camera.
        /// </summary>
        public PhotoFolder CameraFolder
        {
            get
            {
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Camera)
                        return folder;
                }
                return null;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get { return this.CameraFolder; }
        }

        public PhotoFolder LibraryFolder
        {
            get
            {
                foreach (PhotoFolder folder in this)
                {
                    if (folder.Category == MediaFolderCategory.Library)
                        return folder;
                }
                return null;
            }
        }

        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder folder in this)
            {
                // Matches case-insensitively on the folder's construction path, so "/A/B" finds
                // "/a/b". A null argument matches only a folder whose path is null.
                if (string.Compare(folder.Path, path, true) == 0)
                    return folder;
            }
            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return this.Find(path);
        }

        void IPhotoFolderList.Clear()
        {
            this.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value)
        {
            return this.Remove(value);
        }

        void IPhotoFolderList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get
            {
                return this[index];
            }
        }

        #endregion
    }
}
