/*
 * Keeps the backup's photo folders and hands out folder ids from its own counter. Folders can be
 * added by path and looked up by path or category, and the camera folder is found or created on
 * demand under the card's DCIM/Camera directory. PhotoCount and TotalSize walk every folder's
 * photo list on each call, so they reflect the current in-memory state rather than a cached
 * figure.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    /// <summary>
    /// Photo folders of the backup. maxId starts at 0 on each instance and loading raises it to the
    /// highest loaded id.
    /// </summary>
    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList {
        private PhotoManager owner;
        /// <summary>
        /// Internal so PhotoManager.OnLoad can raise it; Add and CameraFolder both pre-increment
        /// it, so after loading ids 1 and 4 the next folder gets 5.
        /// </summary>
        internal long maxId;

        public PhotoFolderList(PhotoManager owner) {
            this.owner = owner;
        }

        public IPhotoFolder Add(string path, MediaFolderCategory category) {
            path = System.IO.UnixPath.PathRepaceDirectorySeperatorChars(path);
            PhotoFolder folder = new PhotoFolder(this.owner, ++this.maxId, path, category);
            this.Add(folder);
            return folder;
        }

        /// <summary>
        /// Compares with the current culture and ignores case, returning the first match, or null
        /// when none matches.
        /// </summary>
        public IPhotoFolder Find(string path) {
            foreach (IPhotoFolder folder in this) {
                if (String.Equals(folder.Path, path, StringComparison.CurrentCultureIgnoreCase))
                    return folder;
            }
            return null;
        }

        /// <summary>
        /// Returns the first Camera-category folder. If there is none, it creates one at
        /// DCIM/Camera under the card root with the next id and adds it with ListAdd followed by
        /// AcceptChanges, the same steps OnLoad uses, so the new folder starts in the accepted
        /// state like a loaded one.
        /// </summary>
        public PhotoFolder CameraFolder {
            get {
                foreach (PhotoFolder folder in this) {
                    if (folder.Category == MediaFolderCategory.Camera)
                        return folder;
                }
                PhotoFolder retVal = new PhotoFolder(this.owner,
                    ++this.maxId,
                    System.IO.UnixPath.Combine(this.owner.Device.StorageInfos.Card.RootPath, "DCIM/Camera"),
                    MediaFolderCategory.Camera);
                this.ListAdd(retVal);
                retVal.AcceptChanges();
                return retVal;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder {
            get { return this.CameraFolder; }
        }

        /// <summary>
        /// Like the camera search but never creates anything: the first folder of the category, or
        /// null.
        /// </summary>
        public PhotoFolder Find(MediaFolderCategory id) {
            foreach (PhotoFolder folder in this) {
                if (folder.Category == id)
                    return folder;
            }
            return null;
        }

        /// <summary>
        /// Counts photos over all folders, e.g. folders holding 3 and 5 photos give 8.
        /// </summary>
        public int PhotoCount {
            get {
                int count = 0;
                foreach (IPhotoFolder folder in this) {
                    count += folder.Items.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// Adds up Size of every photo in every folder into a long.
        /// </summary>
        public long TotalSize {
            get {
                long size = 0;
                foreach (IPhotoFolder folder in this) {
                    foreach (Photo item in folder.Items) {
                        size += item.Size;
                    }
                }
                return size;
            }
        }

        #region ICollection<IPhotoFolder> implementations
        void IPhotoFolderList.Clear() {
            this.Clear();
        }

        bool IPhotoFolderList.Remove(IPhotoFolder value) {
            return this.Remove(value);
        }
        #endregion

        #region IList<IPhotoFolder> implementations
        void IPhotoFolderList.RemoveAt(int index) {
            this.RemoveAt(index);
        }

        IPhotoFolder IPhotoFolderList.this[int index] {
            get { return this[index]; }
        }
        #endregion
    }
}
