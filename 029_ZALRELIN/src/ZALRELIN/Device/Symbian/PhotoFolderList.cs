/*
 * Keeps the photo folders found during a scan and gives PhotoManager ways to add or reuse them.
 * Folders from file listings are looked up by path first, so a folder seen twice is stored once.
 * The camera folder is found by category and created on demand under the memory card root. The
 * owning PhotoManager is kept to reach the FileManager and the device's storage information.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.Symbian
{
    internal class PhotoFolderList : DataItemList<PhotoFolder, IPhotoFolder>, IPhotoFolderList
    {
        private PhotoManager photoManager;

        public PhotoFolderList(PhotoManager photoManager)
        {
            this.photoManager = photoManager;
        }

        /// <summary>
        /// Returns the existing folder when one has the same path, ignoring case, so repeated
        /// visits of a path share one folder and its photos; the category of a reused folder is not
        /// updated.
        /// </summary>
        public IPhotoFolder AddFolder(IDeviceFileInfo fileInfo, MediaFolderCategory category)
        {
            IPhotoFolder ret = this.Find(fileInfo.Path);
            if (ret == null)
            {
                ret = new PhotoFolder(fileInfo, category);
                this.Add(ret);
            }
            return ret;
        }

        /// <summary>
        /// Adds without a lookup; PhotoManager checks for an existing camera folder first, so only
        /// one is created during a scan.
        /// </summary>
        public IPhotoFolder AddFolder(string name, string path, MediaFolderCategory category)
        {
            IPhotoFolder ret = new PhotoFolder(name, path, category);
            this.Add(ret);
            return ret;
        }

        /// <summary>
        /// Linear scan that returns the first folder whose category is SystemCamera, or null when
        /// there is none.
        /// </summary>
        public PhotoFolder FindCameraFolder()
        {
            foreach (PhotoFolder item in this)
            {
                if (item.Category == MediaFolderCategory.SystemCamera)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Creates a camera folder when the scan found none, at the card root joined with
        /// "Images\Camera", adds it and accepts its changes, so later reads return that same
        /// folder.
        /// </summary>
        public PhotoFolder CameraFolder
        {
            get 
            {
                PhotoFolder cameraFolder = this.FindCameraFolder();
                if (cameraFolder == null)
                {
                    string path = Utilities.PathCombile(this.photoManager.FileManager.Device.StorageInfos.Card.RootPath, @"Images\Camera");
                    cameraFolder = new PhotoFolder("Camera", path, Device.MediaFolderCategory.SystemCamera);
                    this.Add(cameraFolder);
                    cameraFolder.AcceptChanges();
                }
                return cameraFolder;
            }
        }

        #region IPhotoFolderList 成员

        IPhotoFolder IPhotoFolderList.CameraFolder
        {
            get
            {
                return this.CameraFolder;
            }
        }

        /// <summary>
        /// Case-insensitive comparison: "\\E:\Images" matches "\\e:\images". Returns null when no
        /// folder matches.
        /// </summary>
        public IPhotoFolder Find(string path)
        {
            foreach (PhotoFolder item in this)
            {
                if (string.Compare(item.Path, path, true) == 0)
                {
                    return item;
                }
            }
            return null;
        }

        public IPhotoFolder Add(string path, MediaFolderCategory category)
        {
            throw new NotSupportedException();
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
