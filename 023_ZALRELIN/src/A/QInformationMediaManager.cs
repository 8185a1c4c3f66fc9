/*
 * Holds the media of one album and forwards changes to them to the device's album manager. Media
 * are found by their Guid key with a linear scan. AddMedia builds NAH items owned by the album and
 * adds them through Add rather than ListAdd.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace A
{
    /// <summary>
    /// Media of an information item.
    /// </summary>
    internal class QInformationMediaManager : ZALRELIN.Device.DataItemList<NAH, IAlbumPhoto>, IAlbumPhotoCollection, ICollection, IEnumerable, HWH
    {
        private QInformationItem m_informationItem;

        public QInformationMediaManager(QInformationItem informationItem)
        {
            this.m_informationItem = informationItem;
        }

        protected override void EN(LWH e)
        {
            // After the base handling, NHB is called on the owning device's album manager, so a
            // change in any album's media list also reaches that manager.
            base.EN(e);
            ((FTB)this.m_informationItem.BackupDevice.InformationItemManager).NHB();
        }

        IAlbumPhoto IAlbumPhotoCollection.OD(object key)
        {
            // The key must be a boxed Guid: any other type throws InvalidCastException, and null
            // throws NullReferenceException on unboxing.
            return this.Find((Guid)key);
        }

        public NAH Find(Guid key)
        {
            // Each item is cast to NAH; the first one whose NHB equals the key is returned, or
            // null.
            foreach (IAlbumPhoto item in (IEnumerable<IAlbumPhoto>)this)
            {
                NAH media = (NAH)item;
                if (media.NHB == key)
                {
                    return media;
                }
            }
            return null;
        }

        public IAlbumPhoto AddMedia(string path)
        {
            DateTime now = DateTime.Now;
            // The short overload uses MediaType value 4 and stamps both dates with the same local
            // DateTime.Now reading.
            return this.AddMedia(path, (ZALRELIN.Device.MediaType)4, now, now);
        }

        public IAlbumPhoto AddMedia(string path, ZALRELIN.Device.MediaType mediaType, DateTime createdDate, DateTime modifiedDate)
        {
            // The new media is owned by this list's album and goes through Add, unlike the device
            // loader, which uses ListAdd.
            NAH media = new NAH(this.m_informationItem, path, mediaType, createdDate, modifiedDate);
            Add(media);
            return media;
        }

        void IAlbumPhotoCollection.Clear()
        {
            base.Clear();
        }

        bool IAlbumPhotoCollection.RN(IAlbumPhoto item)
        {
            return base.Remove(item);
        }

        void IAlbumPhotoCollection.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAlbumPhoto IAlbumPhotoCollection.this[int index]
        {
            get
            {
                return base[index];
            }
        }
    }
}
