/*
 * Represents one video directory on the device, holding its path, category and the VideoList of
 * the videos in it. Title comes from the last segment of the path. The Id in its VideoFolderRecord
 * is 0 for folders built from a path. Save runs OnSaveWork on a SyncItemAsyncTask and accepts
 * changes when the task reports OK; accepting changes on the folder also accepts them on its list.
 * No thumbnails or attributes are provided.
 */
namespace ZALRELIN.Device.WinPhone
{
    using System;
    using System.Drawing;
    using System.IO;

    using ZALRELIN.Conversion;
    using ZALRELIN.Device;
    using ZALRELIN.Device.MTP;

    using Trace = System.Diagnostics.Trace;

    internal class VideoFolder : DataItem<VideoFolder.VideoFolderRecord>, IVideoFolder
    {
        private VideoManager owner;
        private VideoList list;
        private string path;
        public VideoFolder(VideoManager owner, string path, MediaFolderCategory category)
        {
            this.owner = owner;
            // The list gets this folder so that videos added to it are created with their folder.
            this.list = new VideoList(this);


            // Every folder built from a path shares Id 0, so folders are told apart by Path, not
            // Id.
            this.Record.Id = 0;
            this.Category = category;
            this.path = path;
        }

        public VideoFolder(VideoManager owner, VideoFolderRecord record)
        {
            this.owner = owner;
            this.list = new VideoList(this);

            // Only the record is taken; path and category keep their default values.
            this.Record = record;
        }

        public override void AcceptChanges()
        {
            // The folder is accepted first, then its list.
            base.AcceptChanges();
            this.list.AcceptChanges();
        }

        public VideoManager Owner
        {
            get
            {
                return this.owner;
            }
        }

        #region IVideoFolder Members

        IVideoList IVideoFolder.Items
        {
            get
            {
                return this.list;
            }
        }

        public VideoList Items
        {
            get
            {
                return this.list;
            }
        }

        #endregion

        #region IObjectIdKeyDataItem Members

        public object Id
        {
            get
            {
                return this.Record.Id;
            }
        }
        #endregion

        #region IVideoFolder Members

        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {

            // Returns null instead of a task, so no thumbnail is produced.
            return null;

        }
        #endregion

        #region IMediaFolder Members
        public MediaFolderCategory Category { get; set; }
        #endregion

        #region IBaseFolder Members


        public string Path
        {
            get
            {
                return this.path;
            }
        }
        #endregion

        #region IMediaFolder Members

        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }
        #endregion

        protected virtual bool OnSaveWork(AsyncTask task, object userState)
        {
            // Only a New folder is accepted during the work; other states are left for
            // OnSaveCompleted.
            DataItemState itemState = this.ItemState;
            if (itemState != DataItemState.New)
            {
            }
            else
            {
                this.AcceptChanges();
            }



            return true;
        }

        private void OnSaveCompleted(object sender, SyncCompletedEventArgs e)
        {
            // Any result other than OK leaves the folder's pending changes in place.
            if (e.Result == SyncResult.OK)
            {
                this.AcceptChanges();
            }
        }

        #region IMobileSync Members

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            // The task gets OnSaveWork as its work, OnSaveCompleted as its completion step, and
            // the caller's callback with this folder. It is started before being returned.
            SyncItemAsyncTask task = new SyncItemAsyncTask(
                OnSaveWork,
                null,
                OnSaveCompleted,
                userState,
                callback,
                this);
            task.Start();

            return task;
        }
        #endregion

        #region IBaseFolder Members

        public string Title
        {
            get
            {
                // For example, a path ending in "/Videos" gives "Videos". The class is written as
                // System.IO.Path because inside this class the name Path refers to the property.
                return System.IO.Path.GetFileName(path);
            }

            // Title is fixed by the path, so a value set here is ignored.
            set
            {
            }
        }

        #endregion

        // 主要用于存储数据
        internal class VideoFolderRecord : DataRecord
        {

            public VideoFolderRecord()
            {
            }

            // 本地标识
            public Int64 Id
            {
                get;
                set;
            }
        }
    }
}
