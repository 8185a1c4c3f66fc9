/*
 * Holds the pictures of one NokiaPhotoFolder. NHB creates each photo with this list's folder,
 * numbers it from the private lastId counter and appends it. OD looks a photo up by that number.
 * Name-based creation throws NotSupportedException, and the explicit interface members forward to
 * the base list.
 */
using System;
using System.Collections.Generic;

namespace VelvaVel.DeviceSymbian
{
    internal class NokiaPhotoList : ZALRELIN.Device.DataItemList<NokiaPhoto, IAlbumPhoto>, IAlbumPhotoCollection, System.Collections.ICollection, System.Collections.IEnumerable, HWH
    {
        private NokiaPhotoFolder folder;
        /// <summary>
        /// Holds the last id handed out. Clear does not reset it, so ids keep rising for the life
        /// of one list.
        /// </summary>
        private int lastId;

        public NokiaPhotoList(NokiaPhotoFolder folder)
        {
            this.folder = folder;
        }

        public IAlbumPhoto OD(object id)
        {
            // Equals here compares values, so a boxed int equal in value to an id
            // matches.
            foreach (IAlbumPhoto media in this)
                if (object.Equals(((IObjectIdentifiable)media).TB, id))
                    return media;
            return null;
        }

        public IAlbumPhoto NHB(ABI info, NokiaFileManager store)
        {
            NokiaPhoto media = new NokiaPhoto(this.folder, store, info);
            // Pre-increment: the first photo gets 1 and the second 2, so this method never assigns
            // 0.
            media.TB = ++lastId;
            this.Add(media);
            return media;
        }

        public IAlbumPhoto I(string name)
        {
            throw new NotSupportedException();
        }

        public IAlbumPhoto I(string name, ZALRELIN.Device.MediaType type, DateTime created, DateTime modified)
        {
            throw new NotSupportedException();
        }

        void IAlbumPhotoCollection.Clear()
        {
            this.Clear();
        }

        bool IAlbumPhotoCollection.RN(IAlbumPhoto item)
        {
            return this.Remove(item);
        }

        void IAlbumPhotoCollection.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IAlbumPhoto IAlbumPhotoCollection.this[int index]
        {
            get { return this[index]; }
        }
    }
}
