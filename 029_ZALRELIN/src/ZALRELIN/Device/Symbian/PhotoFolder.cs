/*
 * Represents one photo folder on the device together with the PhotoList of its images. The
 * FolderRecord keeps an id, title and path. The constructor taking a file listing also maps the
 * folder category to a fixed id, while the name-and-path constructor keeps id 0. Each folder
 * creates its own PhotoList and passes itself in, so each photo added there points back to this
 * folder.
 */
using System.IO;
using System.Drawing;


namespace ZALRELIN.Device.Symbian
{
    internal class PhotoFolder : DataItem<PhotoFolder.FolderRecord>, IPhotoFolder
    {
        public class FolderRecord : DataRecord
        {
            public int id;
            public string title;
            public string path;

            public void FromNode(int id, string title, string path)
            {
                this.id = id;
                this.title = title;
                this.path = path;
            }
        }

        private PhotoList photos;
        private MediaFolderCategory category;
        private MediaAttributes attrs;

        /// <summary>
        /// The category decides the id: SystemCamera gives 3, Download gives 4, and any other
        /// category gives 0.
        /// </summary>
        public PhotoFolder(IDeviceFileInfo fileInfo, MediaFolderCategory category)
        {
            this.Record.FromNode(0, fileInfo.Name, fileInfo.Path);
            this.category = category;
            switch(category)
            {
                case MediaFolderCategory.SystemCamera:
                    this.Record.id = 3;
                    break;
                case MediaFolderCategory.Download:
                    this.Record.id = 4;
                    break;
                default:
                    this.Record.id = 0;
                    break;
            }
            this.photos = new PhotoList(this);
            this.attrs = MediaAttributes.None;
        }

        /// <summary>
        /// Used for folders built from a name and path, such as the merged camera folder; the id
        /// stays 0 from FromNode whatever the category.
        /// </summary>
        public PhotoFolder(string name, string path, MediaFolderCategory category)
        {
            this.Record.FromNode(0, name, path);
            this.category = category;
            this.photos = new PhotoList(this);
            this.attrs = MediaAttributes.None;
        }
        #region IPhotoFolder 成员

        /// <summary>
        /// The typed list is exposed so PhotoManager can call AddPhoto and read Count.
        /// </summary>
        public PhotoList Items
        {
            get
            {
                return this.photos;
            }
        }

        IPhotoList IPhotoFolder.Items
        {
            get
            {
                return this.photos;
            }
        }

        public string Title
        {
            get
            {
                return this.Record.title;
            }
            set
            {
                // Renaming rebuilds the path from the parent directory joined with a forward
                // slash. Example: path "E:\Images\Old" with title "New" gives "E:\Images/New".
                // Assigning the current title leaves both fields untouched.
                if (value != this.Record.title)
                {
                    this.Record.title = value;
                    this.Record.path = System.IO.Path.GetDirectoryName(this.Record.path) + "/" + value;
                }
            }
        }

        public string Path
        {
            get
            {
                return this.Record.path;
            }
            set
            {
                this.Record.path = value;
            }
        }

        public MediaFolderCategory Category
        {
            get
            {
                return this.category;
            }
        }

        public MediaAttributes Attributes
        {
            get
            {
                return this.attrs;
            }
        }

        public object Id
        {
            get
            {
                return Record.id;
            }
            set 
            { 
                if (this.Record != null)
                {
                    // The value is parsed from its string form: "12" or the int 12 set the id to
                    // 12, text that does not parse sets it to 0, and a null value throws when
                    // ToString is called.
                    int.TryParse(value.ToString(), out this.Record.id); 
                }
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }
        #endregion

        #region IThumbnailOperator 成员

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }


        #endregion
    }
}
