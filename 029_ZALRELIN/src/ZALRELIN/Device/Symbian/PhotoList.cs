/*
 * Holds the photos of one PhotoFolder and gives each added photo a sequence id. AddPhoto builds
 * the Photo with the owning folder and the FileManager, numbers it and appends it, and Find looks
 * photos up by that id.
 */
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Symbian
{
    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        private PhotoFolder folder;
        /// <summary>
        /// Last id handed out; Clear does not reset it, so ids keep rising if the same list is
        /// cleared and refilled.
        /// </summary>
        private int maxId = 0;
        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        
        }

        /// <summary>
        /// object.Equals compares the boxed int id, so Find(2) matches a photo with Id 2, but
        /// Find(2L) or Find("2") do not. Returns null when nothing matches.
        /// </summary>
        public IPhoto Find(object id)
        {
            foreach (IPhoto photo in this)
            {
                if (object.Equals(photo.Id, id))
                {
                    return photo;
                }
            }
            return null;
        }

        public IPhoto AddPhoto(IDeviceFileInfo fileInfo, FileManager fileManager)
        {
            Photo photo = new Photo(this.folder, fileManager, fileInfo);
            // The pre-increment gives the first photo id 1, the second 2, and so on.
            photo.Id = ++maxId;
            this.Add(photo);
            return photo;
        }
        #region IPhotoList 成员

        public IPhoto Add(string destFileName)
        {
            throw new NotSupportedException();
        }

        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            throw new NotSupportedException();
        }


        void IPhotoList.Clear()
        {
            base.Clear();
        }

        bool IPhotoList.Remove(IPhoto value)
        {
            return base.Remove(value);
        }

        void IPhotoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IPhoto IPhotoList.this[int index]
        {
            get { return base[index]; }
        }

        #endregion
    }
}
