/*
 * Holds the photos of one PhotoFolder and creates new entries, either around existing MTP objects
 * or from file names for items still to be written. Name-based adds replace invalid characters,
 * choose a photo type and make the file name unique within the list before appending.
 */
using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Device.MTP;

namespace ZALRELIN.Device.WinPhone {
    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList {
        private PhotoFolder folder;

        public PhotoList(PhotoFolder folder) {
            this.folder = folder;
        }

        #region IPhotoList Members

        /// <summary>
        /// Linear search by device ObjectID. id must be a string or null, and a null id returns the
        /// first photo that is not yet on the device.
        /// </summary>
        public IPhoto Find(object id) {
            foreach (Photo item in this) {
                if (item.Id == (string)id) {
                    return item;
                }
            }
            return null;
        }

        private bool FileNameIsExist(string fileName) {
            foreach (Photo item in this) {
                if (item.FileName == fileName)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Tries the plain name first, then inserts (1), (2) and so on before the extension. With
        /// "IMG.jpg" and "IMG(1).jpg" taken, it returns "IMG(2).jpg". The comparison is exact, so
        /// names that differ only in case count as different.
        /// </summary>
        private string MakeUsableName(string fileName) {
            string ext = Path.GetExtension(fileName);
            string name = Path.GetFileNameWithoutExtension(fileName);
            string newName = name + ext;
            int index = 1;
            while (true) {
                if (!FileNameIsExist(newName))
                    break;
                newName = String.Format("{0}({1}){2}", name, index, ext);
                index++;
            }
            return newName;
        }

        public IPhoto Add(string fileName) {
            string name = System.IO.Path.GetFileName(fileName);
            name = System.IO.PathUtils.ReplaceFileNameInvalidChars(name, '_');
            PhotoType type = PhotoType.AllPhotos;
            string extName = Path.GetExtension(name);
            // Only the exact lower-case ".mp4" extension marks a camera video, so "CLIP.MP4" stays
            // a photo.
            if (extName == ".mp4") {
                type = PhotoType.Camera;
            }
            Photo photo = new Photo(folder, null, type);
            photo.FileName = MakeUsableName(name);
            this.Add(photo);

            return photo;
        }

        /// <summary>
        /// Device-backed items keep their device name unchanged, and no uniqueness check is done.
        /// </summary>
        public IPhoto Add(MtpFileObject wpd, PhotoType Type) {
            Photo photo = new Photo(folder, wpd, Type);
            this.Add(photo);
            return photo;
        }

        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime) {
            string name = System.IO.Path.GetFileName(destFileName);
            name = System.IO.PathUtils.ReplaceFileNameInvalidChars(name, '_');
            PhotoType type = PhotoType.AllPhotos;
            if (mediaType == MediaType.Camera) {
                type = PhotoType.Camera;
            }
            Photo photo = new Photo(folder, null, type);
            photo.FileName = MakeUsableName(name);
            this.Add(photo);

            return photo;
        }

        #endregion

        #region IPhotoList Members

        void IPhotoList.Clear() {
            base.Clear();
        }

        bool IPhotoList.Remove(IPhoto value) {
            return base.Remove(value);
        }

        void IPhotoList.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        IPhoto IPhotoList.this[int index] {
            get { return base[index]; }
        }

        #endregion
    }
}
