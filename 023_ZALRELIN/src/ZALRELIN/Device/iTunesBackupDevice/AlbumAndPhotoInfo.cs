/*
 * Holds read-only descriptions of albums and photos for the backup device: each constructor copies
 * its arguments into fields, and the properties return them. AlbumInfo's Title is the only value
 * that can change afterwards.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    /// <summary>
    /// Album description. PhotoCount is the number given at construction and is never recomputed
    /// from any photos.
    /// </summary>
    public class AlbumInfo : IAlbumInfo
    {
        int id;
        AlbumCategory category;
        AlbumKind kind;
        String title;
        int photoCount;
        public AlbumInfo(int id, AlbumCategory albumtype, AlbumKind kind, string title, int photoCount)
        {
            this.id = id;
            this.title = title;
            this.category = albumtype;
            this.photoCount = photoCount;
            this.kind = kind;
        }

        public int Id
        {
            get { return id; }
        }

        public string Title
        {
            get { return title;  }
            // Renaming only replaces the stored text; no other member here depends on it.
            set { title = value; }
        }

        public int PhotoCount
        {
            get { return photoCount;  }
        }
        public AlbumCategory Category
        {
            get { return category; }
        }

        public AlbumKind Kind
        {
            get { return kind; }
        }

    }

    /// <summary>
    /// Photo description whose values are all fixed when it is built. Path and Size are stored as
    /// given, and no file is read here.
    /// </summary>
    public class PhotoInfo : IPhotoInfo
    {
        private int id;
        private String title;
        private String path;
        private DateTime createTime;
        private PhotoType type;
        private AlbumCategory category;
        private long size;
        /// <summary>
        /// The arguments run id, title, path, category, createTime, type, size, which differs from
        /// the field order, so positional callers must follow this signature.
        /// </summary>
        public PhotoInfo(int id, string title, string path, AlbumCategory category, DateTime createTime, PhotoType type, long size)
        {
            this.id = id;
            this.title = title;
            this.path = path;
            this.createTime = createTime;
            this.type = type;
            this.size = size;
            this.category = category;
        }
        public int Id
        {
            get { return id; }
        }
        public string Title
        {
            get { return title; }
        }
        public string Path
        {
            get { return path; }
        }

        public AlbumCategory Category
        {
            get { return category; }
        }

        public DateTime CreateTime
        {
            get { return createTime; }
        }

        public PhotoType Type
        {
            get { return type; }
        }

        public long Size
        {
            get { return size; }
        }
    }
}
