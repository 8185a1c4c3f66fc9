/*
 * Holds photo-library records: album and photo subclasses that add a raw uid byte array to their
 * base info, plus a plain PrimaryKey field bag. The uid stays stored as bytes, and each Uid read
 * turns it into a string through Photo5Dao.ConvertUid.
 */
using System;

namespace ZALRELIN.Device.iTunesBackupDevice.SmartPhone
{
    public class PrimaryKey
    {
        public int id;
        public string name;
        public int super;
        public int max;
    }

    public class AlbumInfo5 : AlbumInfo
    {
        private byte[] uid;
        private int keyPhoto;
        public int kind;


        /// <summary>
        /// Stores the caller's uid array reference itself, so later changes to that array show
        /// through UidData and Uid.
        /// </summary>
        public AlbumInfo5(int id, AlbumCategory albumType, AlbumKind kind, string title, int photoCount,int keyPhoto, byte[] uid)
            : base(id, albumType, kind, title, photoCount)
        {
            this.uid = uid;
            this.keyPhoto = keyPhoto;
        }

        public byte[] UidData
        {
            get { return uid; }
        }

        public String Uid
        {
            get
            {
                // Converted on every read rather than cached, so repeated reads repeat the
                // conversion.
                return Photo5Dao.ConvertUid(uid);
            }
        }

        public int KeyPhoto
        {
            get { return keyPhoto; }
        }
    }
    public class PhotoInfo5 : PhotoInfo
    {
        private byte[] uid;
        public int thumbnailindex;
        public DateTime modifydate;

        /// <summary>
        /// Delegates to the full constructor, filling category with AlbumCategory.Library and size
        /// with 0.
        /// </summary>
        public PhotoInfo5(int id, string title, string path, byte[] uid, DateTime createTime, PhotoType type)
            : this(id, title, path, uid, AlbumCategory.Library, createTime, type, 0)
        { }


        public PhotoInfo5(int id, string title, string path, byte[] uid, AlbumCategory category, DateTime createTime, PhotoType type, long size)
            : base(id, title, path, category, createTime, type, size)
        {
            this.uid = uid;
        }

        public byte[] UidData
        {
            get { return uid; }
        }

        public String Uid
        {
            get
            {
                return Photo5Dao.ConvertUid(uid);
            }
        }
    }
}
