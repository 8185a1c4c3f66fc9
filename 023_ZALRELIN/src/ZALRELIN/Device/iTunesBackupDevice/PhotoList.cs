/*
 * Holds the photos of one folder and supports lookup by id and removal. Both Add overloads throw
 * NotSupportedException, so photos enter only through the loader's ListAdd.
 */
using System.Collections.Generic;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    using Backup;
    
    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        private PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        public IPhoto Find(object id)
        {
            foreach (Photo photo in this)
            {
                // id must be a boxed int, or the cast throws InvalidCastException. The scan is
                // linear and returns null if no photo matches.
                if (photo.Id == (int)id)
                {
                    return photo;
                }
            }
            return null;
        }

        IPhoto IPhotoList.this[int index]
        {
            get { return base[index]; }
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

        /// <summary>
        /// A backup's albums are read only.
        /// </summary>
        IPhoto IPhotoList.Add(string destFileName)
        {
            throw new System.NotSupportedException();
        }

        IPhoto IPhotoList.Add(string destFileName, MediaType mediaType, System.DateTime createTime, System.DateTime modifiedTime)
        {
            throw new System.NotSupportedException();
        }
    }
}
