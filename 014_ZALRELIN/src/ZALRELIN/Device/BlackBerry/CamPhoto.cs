/*
 * Treats a camera photo as a media item that can also be played as a video. It builds a Photo from
 * the photo info with no parent folder. Every playable-media member reads as zero or an empty
 * string and ignores assigned values.
 */
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry
{
    internal class CamPhoto : Photo, IVideo
    {
        public CamPhoto(IPhotoInfo photoInfo) : base(photoInfo, null)
        {
        }

        #region IPlayableMedia Members

        public double Duration
        {
            get { return 0; }
            set {  }
        }

        public string Artist
        {
            get { return string.Empty; }
            set { }
        }

        public string Album
        {
            get { return string.Empty; }
            set {  }
        }

        public string Genre
        {
            get { return string.Empty; }
            set {  }
        }

        public int Year
        {
            get { return 0; }
            set {  }
        }

        #endregion
    }
}
