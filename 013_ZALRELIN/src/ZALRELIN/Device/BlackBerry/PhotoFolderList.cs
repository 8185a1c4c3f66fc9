/*
 * Lists the photo folders of one PhotoManager and provides the two well-known ones. The library
 * folder is found by category Local and created on first access if missing. The camera folder is
 * found by category Camera and is never created here. Lookup by path compares each folder's title
 * case-insensitively.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using WUL.Localization;

    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager owner;

        internal PhotoFolderList(PhotoManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Returns the library folder whatever path and category are passed, creating it if the
        /// list has none.
        /// </summary>
        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            return LibraryFolder;
        }

        /// <summary>
        /// Reading LibraryFolder creates the library folder if it is absent, while reading
        /// CameraFolder creates nothing. After this call, only the library folder is sure to exist.
        /// </summary>
        public void InitDefaultFolders()
        {
            PhotoFolder f;
            f = LibraryFolder;
            f = CameraFolder;
        }

        #region Property declarations

        public PhotoFolder CameraFolder
        {
            get
            {
                foreach (PhotoFolder i in this)
                {
                    if (i.Category == MediaFolderCategory.Camera)
                    {
                        return i;
                    }
                }

                return null;
            }
        }

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get { return CameraFolder; }
        }

        /// <summary>
        /// Returns the first Local folder. If there is none, it creates a folder with id 0, titled
        /// with the localized INF_PhotoLibrary text or Photo Library, adds it through ListAdd and
        /// calls AcceptChanges on it. Later reads then find this folder instead of creating
        /// another.
        /// </summary>
        public PhotoFolder LibraryFolder
        {
            get
            {
                foreach (PhotoFolder i in this)
                {
                    if (i.Category == MediaFolderCategory.Local)
                    {
                        return i;
                    }
                }

                PhotoFolder folder = new PhotoFolder(owner, 0, Guid.NewGuid(), ML.GetText("INF_PhotoLibrary", "Photo Library"), MediaFolderCategory.Local);


                this.ListAdd(folder);
                folder.AcceptChanges();
                return folder;
            }
        }

        /// <summary>
        /// Case-insensitive match on Path, which is the folder title; returns the first match or
        /// null.
        /// </summary>
        public PhotoFolder Find(string path)
        {
            foreach (PhotoFolder i in this)
            {
                if (string.Compare(i.Path, path, true) == 0)
                {
                    return i;
                }
            }

            return null;
        }

        IPhotoFolder IPhotoFolderList.Find(string path)
        {
            return Find(path);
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

        IPhotoFolder IPhotoFolderList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
