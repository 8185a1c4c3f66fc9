/*
 * Holds the photos of one PhotoFolder, and creates new entries bound to that folder. Committing
 * any item bumps the version of the manager's folder list, so an edit to a photo also shows up as
 * a change to the folder list. Lookups scan the list and compare Guid UIDs.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.DeviceManage;

namespace ZALRELIN.Device.iTunesBackup
{
    class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        PhotoFolder folder;

        public PhotoList(PhotoFolder folder) : base()
        {
            this.folder = folder;
        }

        protected override void OnItemCommited(DataItemCommitEventArgs e)
        {
            base.OnItemCommited(e);
            ((DataItemListInternal)folder.Owner.Folders).IncVersion();
        }

        #region IPhotoList Members

        /// <summary>
        /// The id is unboxed to Guid, so passing anything other than a boxed Guid throws.
        /// </summary>
        IPhoto IPhotoList.Find(object id)
        {
            return this.Find((Guid)id);
        }

        /// <summary>
        /// A linear scan that returns the first photo whose UID matches, or null.
        /// </summary>
        public Photo Find(Guid id)
        {
            foreach (Photo i in this)
            {
                if (i.UID == id) return i;
            }
            return null;
        }

        /// <summary>
        /// Uses Image as the media type and the current local time for both the created and
        /// modified times.
        /// </summary>
        public IPhoto Add(string destFileName)
        {
            DateTime now = DateTime.Now;
            return Add(destFileName, MediaType.Image, now, now);
        }

        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            Photo result = new Photo(folder, destFileName,
                   mediaType, createTime, modifiedTime);
            base.Add(result);
            return result;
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
            get { return this[index]; }
        }

        #endregion
   }
}
