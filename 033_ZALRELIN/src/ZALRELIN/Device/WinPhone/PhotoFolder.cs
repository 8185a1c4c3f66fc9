/*
 * Represents one photo folder on the phone, identified by its path and holding a PhotoList of its
 * photos. When that list reports a photo added, removed or changed, a stored folder is marked as
 * modified. Save runs an asynchronous task: a removed folder is settled during the work, and
 * changes are accepted when the task succeeds. Title is derived from the last segment of the path,
 * and Id is always empty.
 */
using System;
using ZALRELIN.Device;

namespace ZALRELIN.Device.WinPhone
{
    class PhotoFolder : ZALRELIN.Device.DataItem<PhotoFolder.FolderRecord>, IPhotoFolder, IPhotoAlbum
    {

        private PhotoList photos;
        private PhotoManager owner;
        private string path = String.Empty;
        private MediaAttributes attributes;
        private String title = String.Empty;
        private ZALRELIN.Device.MediaFolderCategory category;


        /// <summary>
        /// The Artificial flag is always added to the attributes given, and ResetNewAdded is the
        /// only place that clears it.
        /// </summary>
        internal PhotoFolder(PhotoManager owner,
            String path,
            MediaFolderCategory category,
            MediaAttributes attributes			
            )
        {
            this.owner = owner;
            this.path = path;
            this.category = category;
            photos = new PhotoList(this);
            // This subscription ties the folder's state to its photos, so any edit made through
            // Items reaches photos_ItemChanged.
            photos.ItemChanged += new DataItemChangeEventHandler(photos_ItemChanged);
            this.attributes = attributes | MediaAttributes.Artificial;
        }

        internal void Assign(int id)
        {
        }

        private void photos_ItemChanged(object sender, DataItemChangeEventArgs e)
        {
            switch (e.Action)
            {
                case DataItemAction.ItemAdded:
                case DataItemAction.ItemRemoved:
                case DataItemAction.ItemChanged:
                    {
                        // Only a Stored folder is moved to modified; a folder that is already new,
                        // modified or removed keeps its state.
                        if (this.ItemState == DataItemState.Stored)
                        {
                            SetModified();
                        }
                    }
                    break;
            }
        }

        internal void ResetNewAdded()
        {
            attributes &= ~MediaAttributes.Artificial;
        }

        #region IPhotoFolder 成员

        public PhotoManager PhotoManager
        {
            get { return owner; }
        }

        public MediaFolderCategory Category
        {
            get { return category; }
        }

        public MediaAttributes Attributes
        {
            get { return attributes; }
        }

        public PhotoList Items
        {
            get { return photos; }
        }

        IPhotoList IPhotoFolder.Items
        {
            get { return photos; }
        }

        #endregion

        #region IObjectIdKeyDataItem 成员

        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }
        #endregion

        #region IBaseFolder 成员

        /// <summary>
        /// Always empty, so every folder presents the same object id through IObjectIdKeyDataItem.
        /// </summary>
        public string Id
        {
            get { return String.Empty; }
        }

        public string Title
        {
            // Takes the last segment of the path: a path ending in "/Pictures/Camera Roll" gives
            // "Camera Roll".
            get {                return System.IO.Path.GetFileName(path);     }
            set {
                if(Title!=value)
                    title = value;
            }
        }

        public string Path
        {
            get { return path; }
        }
        #endregion

        #region IBaseFolder 成员

        /// <summary>
        /// Handlers passed to add are discarded, so this event never calls anyone.
        /// </summary>
        public event SyncItemCompletedHandler SyncItem
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Asynchronously get the folder or playlist associated thumbnail of the specific resolution,
        /// and specified a completion callback.
        /// </summary>
        /// <param name="storage">a thumbnail data storage interface instance</param>
        /// <param name="resolution">a thumbnail image size</param>
        /// <param name="completed">a completion callback</param>
        public IAsyncTask GetThumbnail(IFileConsumer storage, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            // Thumbnails are not offered for photo folders; this throws NotSupportedException.
            throw new NotSupportedException();
        }

        #endregion

        #region IMobileItemSync 成员


        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            DataItemState s = ItemState;
            // Only a Removed folder is settled here, by AcceptChanges, and other states wait for
            // OnSaveCompleted. The work always reports true.
            switch (s)
            {
                case DataItemState.Removed:
                    AcceptChanges();
                    break;

                default:
                    break;
            }
            return true;
        }

        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Succeeded)
            {
                // Runs only when the task reports success, so a failed save leaves the folder's
                // state as it was.
                AcceptChanges();
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // The task runs OnSaveWork and then OnSaveCompleted, and is given this folder as the
            // item along with the per-item callback.
            SyncItemAsyncTask task = new SyncItemAsyncTask(
                OnSaveWork,
                null,
                OnSaveCompleted,
                userState,
                callback,
                this
            );

            task.Start();

            return task;
        }

        #endregion

        #region class
        /// <summary>
        /// Record fields for a folder's id, title and category; From fills all three in one call.
        /// </summary>
        public class FolderRecord : DataRecord
        {
            public int id;
            public string title;
            public MediaFolderCategory category;

            public void From(int id, string title, MediaFolderCategory category)
            {
                this.id = id;
                this.title = title;
                this.category = category;
            }
        }
        #endregion
    }
}
