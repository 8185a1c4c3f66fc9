/*
 * Describes one device album. The constructor fixes its id, kind and photo count, and only Title
 * can change afterwards. PhotoFolder.Assign reads Id and Title from an IAlbumInfo to rebind a
 * folder as a Camera album.
 */
namespace ZALRELIN.Device.BlackBerry
{
    public class AlbumInfo : IAlbumInfo
    {
        private int id;
        private AlbumKind kind;
        private string title;
        private int photoCount;

        public AlbumInfo(int id, AlbumKind kind, string title, int photoCount)
        {
            this.id = id;
            this.title = title;
            this.photoCount = photoCount;
            this.kind = kind;
        }

        #region IAlbumInfo Members

        public int Id
        {
            get { return id; }
        }

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                title = value;
            }
        }

        public int PhotoCount
        {
            get { return photoCount; }
        }

        public AlbumKind Kind
        {
            get { return kind; }
        }

        #endregion
    }
}
