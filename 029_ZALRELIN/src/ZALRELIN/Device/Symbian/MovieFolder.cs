/*
 * Represents one video folder on the phone as a change-tracked data item whose FolderRecord holds
 * the id, title and path. A folder is built either from a device directory entry, where the
 * category also picks a numeric record id, or from a plain name and path. Both constructors create
 * an empty MovieList owned by this folder, which MovieManager fills during a scan. Title and Path
 * read and write the record directly, so renaming also rewrites the stored path.
 */
using System.Drawing;
using System.ComponentModel;
using ZALRELIN.Device;
namespace ZALRELIN.Device.Symbian
{
    internal class MovieFolder : DataItem<MovieFolder.FolderRecord>, IVideoFolder
    {
        private MovieList movies;
        private MediaFolderCategory category;
        private MediaAttributes attrs;

        public MovieFolder(IDeviceFileInfo fileInfo, MediaFolderCategory category)
        {
            // The id is first set to 0 and then overwritten by the category switch below: Camera
            // gives 3, Other gives 4, and every other category keeps 0.
            this.Record.FromNode(0, fileInfo.Name, fileInfo.Path);
            this.category = category;
            switch (category)
            {
                case MediaFolderCategory.Camera:
                    this.Record.id = 3;
                    break;
                case MediaFolderCategory.Other:
                    this.Record.id = 4;
                    break;
                default:
                    this.Record.id = 0;
                    break;
            }
            movies = new MovieList(this);
            attrs = MediaAttributes.None;
        }

        public MovieFolder(string name, string path, MediaFolderCategory category)
        {
            // Unlike the directory-entry constructor, this one leaves the record id at 0 whatever
            // the category.
            this.Record.FromNode(0, name, path);
            this.category = category;
            movies = new MovieList(this);
            attrs = MediaAttributes.None;
        }

        public MovieList Items
        {
            get { return movies; }
        }

        IVideoList IVideoFolder.Items
        {
            get { return movies; }
        }

        public string Title
        {
            get { return this.Record.title; }
            set
            {
                // Assigning the current title does nothing. Otherwise the last path segment is
                // replaced by the new title: path C:\Videos\Old with title New becomes
                // C:\Videos/New.
                if (value != this.Record.title)
                {
                    this.Record.title = value;
                    this.Record.path = System.IO.Path.GetDirectoryName(this.Record.path) + "/" + value;
                }
            }
        }

        public string Path
        {
            get { return this.Record.path; }
            set { this.Record.path = value; }
        }

        public MediaFolderCategory Category
        {
            get { return this.category; }
        }

        public MediaAttributes Attributes
        {
            get { return this.attrs; }
        }

        #region IObjectIdKeyDataItem Members

        public object Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                if (Record != null)
                {
                    // The value is converted through its string form, and on a parse failure
                    // TryParse stores 0. So "7" gives id 7 and "abc" gives id 0.
                    int.TryParse(value.ToString(), out Record.id);
                }
            }
        }
        #endregion
        #region IMobileItemSync Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            return null;
        }

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region FolderRecord
        /// <summary>
        /// Plain holder of the three record fields; FromNode sets all of them in one call.
        /// </summary>
        public class FolderRecord : DataRecord
        {
            public int id;
            public string title;
            public string path;

            public FolderRecord()
            {
            }

            public void FromNode(int id, string title, string path)
            {
                this.id = id;
                this.title = title;
                this.path = path;
            }
        }
        #endregion
    }
}
