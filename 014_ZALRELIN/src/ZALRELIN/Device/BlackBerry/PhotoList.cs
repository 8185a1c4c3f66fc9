/*
 * Holds the photos of one PhotoFolder; that folder subscribes to this list's change events to
 * track its own modified state. Find scans linearly. Both Add overloads throw
 * NotSupportedException, so photos enter the list through the base list methods.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry
{
    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        private PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        #region IPhotoList Members

        public IPhoto Find(object id)
        {
            foreach (Photo photo in this)
            {
                // The object id is unboxed as int, so a boxed long or a string throws
                // InvalidCastException and a null id throws NullReferenceException. On an empty
                // list no cast runs and null is returned. The first matching photo wins.
                if (photo.Id == (int) id)
                    return photo;
            }
            return null;
        }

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
            this.Clear();
        }

        bool IPhotoList.Remove(IPhoto value)
        {
            return this.Remove(value);
        }

        void IPhotoList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IPhoto IPhotoList.this[int index]
        {
            get
            {
                return this[index];
            }
        }
        #endregion
    }
}
