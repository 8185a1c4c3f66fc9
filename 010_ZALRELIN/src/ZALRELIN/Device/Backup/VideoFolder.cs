/*
 * Represents one video folder, stored as a VideoFolderRecord that owns a VideoList of its videos.
 * A folder is either built new with an id, path and category, or rebuilt from a saved record.
 * Either way, its storage medium is worked out once from its path using the device's storage
 * entries, and VideoList.Add copies that medium to each new video. AcceptChanges clears the change
 * state of the folder and of its list together.
 */
using System.Drawing;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class VideoFolder : MediaFolder<VideoFolderRecord>,
        IVideoFolder, IMediaFolder, IBaseFolder, IMobileItemSync
    {
        private VideoManager owner;
        private VideoList list;
        private StoreMedium storeMedium;

        public VideoFolder(VideoManager owner, long id, string path, MediaFolderCategory category)
            : base(path, category)
        {
            this.owner = owner;

            this.list = new VideoList(this);

            Record.Id = id;

            // Computed once here: changing the path later does not update storeMedium.
            storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, Path);
        }

        /// <summary>
        /// Record must be assigned before Path is read below, because Path comes from the record.
        /// Reading it earlier would classify the wrong path.
        /// </summary>
        public VideoFolder(VideoManager owner, VideoFolderRecord record)
        {
            this.owner = owner;

            this.list = new VideoList(this);

            this.Record = record;

            storeMedium = Util.GetStoreMedium(owner.Device.StorageInfos, Path);
        }

        public override void AcceptChanges()
        {
            base.AcceptChanges();
            // Cascades to the list so that a folder rebuilt during load, together with its videos,
            // starts in an unchanged state.
            this.list.AcceptChanges();
        }

        public VideoManager Owner
        {
            get { return owner; }
        }

        protected override FileManager FileManager
        {
            get { return owner.Device.FileManager; }
        }

        IVideoList IVideoFolder.Items
        {
            get { return list; }
        }

        public VideoList Items
        {
            get { return list; }
        }

        #region IDataItem 成员

        /// <summary>
        /// The id is returned boxed, so comparisons against it must use an object of the same type.
        /// </summary>
        public object Id
        {
            get { return Record.Id; }
        }
        #endregion

        internal StoreMedium StoreMedium
        {
            get { return storeMedium; }
        }

        /// <summary>
        /// Returns a DummyAsyncTask built with false and does not write anything to storage.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return new DummyAsyncTask(false, completed, userState);
        }

        #region IMediaFolder
        string IMediaFolder.Path
        {
            get { return this.Path; }
        }
        #endregion

        #region IBaseFolder
        string IBaseFolder.Title
        {
            get
            {
                return Title;
            }
            set
            {
                Title = value;
            }
        }

        MediaFolderCategory IBaseFolder.Category
        {
            get { return this.Category; }
        }

        MediaAttributes IBaseFolder.Attributes
        {
            get { return this.Attributes; }
        }
        #endregion

        #region IMobileItemSync
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }
        #endregion

    }
}
