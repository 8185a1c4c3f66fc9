/*
 * Carries one photo's device metadata. Every value is fixed by the constructor and exposed
 * read-only through IPhotoInfo. Photo.Assign, which the CamPhoto constructor reaches through its
 * base, copies these values into a photo record and derives the file name, extension and MIME type
 * from Path.
 */
using System;

namespace ZALRELIN.Device.BlackBerry
{
    public class PhotoInfo : IPhotoInfo
    {
        private int id;
        private string title;
        private string path;
        private DateTime createTime;
        private PhotoType type;
        private long size;

        public PhotoInfo(int id, string title, string path, DateTime createTime, PhotoType type, long size)
        {
            this.id = id;
            this.title = title;
            this.path = path;
            this.createTime = createTime;
            this.type = type;
            this.size = size;
        }

        #region IPhotoInfo Members

        public int Id { get { return id; } }

        public string Title { get { return title; } }

        public string Path { get { return path; } }

        public DateTime CreateTime { get { return createTime; } }

        public PhotoType Type { get { return type; } }

        public long Size { get { return size; } }

        #endregion
    }
}
