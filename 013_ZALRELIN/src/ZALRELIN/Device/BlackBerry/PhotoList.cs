/*
 * Holds the photos of one PhotoFolder. Photos created here get that folder, ids from its
 * PhotoManager and the NewAdded flag. Each committed photo bumps the version of the manager's
 * shared folder list, so commits inside any folder register there.
 */
namespace ZALRELIN.Device.BlackBerry
{
    using System;
    using System.Collections.Generic;

    internal class PhotoList : DataItemList<Photo, IPhoto>, IPhotoList
    {
        PhotoFolder folder;

        public PhotoList(PhotoFolder folder)
        {
            this.folder = folder;
        }

        /// <summary>
        /// The base handler runs first. The cast requires the owner's Folders object to implement
        /// DataItemListInternal, or InvalidCastException is thrown.
        /// </summary>
        protected override void OnItemCommited(DataItemCommitEventArgs e)
        {
            base.OnItemCommited(e);
            ((DataItemListInternal)(folder.Owner.Folders)).IncVersion();
        }

        #region Implements IPhotoList

        IPhoto IPhotoList.Find(object id)
        {
            return this.Find((Guid)id);
        }

        /// <summary>
        /// Linear scan by Guid uid; returns the first match or null.
        /// </summary>
        public Photo Find(Guid id)
        {
            foreach (Photo p in this)
            {
                if (p.UID == id)
                {
                    return p;
                }
            }

            return null;
        }

        /// <summary>
        /// With no type given the file is treated as an image, with both times set to now.
        /// </summary>
        public IPhoto Add(string destFileName)
        {
            DateTime dt = DateTime.Now;
            return Add(destFileName, MediaType.Image, dt, dt);
        }

        /// <summary>
        /// Builds the photo through the Photo file-path constructor and appends it, with no check
        /// for an existing photo of the same file name.
        /// </summary>
        public IPhoto Add(string destFileName, MediaType mediaType, DateTime createTime, DateTime modifiedTime)
        {
            Photo photo = new Photo(this.folder, destFileName, mediaType, createTime, modifiedTime);
            Add(photo);
            return photo;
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
