/*
 * The folder and item-list types behind VideoManager's video data. A VideoFolder carries a record
 * with its id, plus a category and a title, and owns one VideoList of Video entries that keeps a
 * reference back to it. VideoManager.OnLoad fills that list through the DataItemList base while
 * reading the iTunes library.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using System.IO;
using ZALRELIN.Device.iTunesBackupDevice.Serialization;
using ZALRELIN.Device.iTunesBackupDevice.Utility;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    #region VideoFolder

    internal class VideoFolder : DataItem<VideoFolder.VideoFolderRecord>, IVideoFolder
    {
        #region ctor/init
        /// <summary>
        /// Used for new folders: the id goes into Record, while the category is held on the folder
        /// itself, not in the record.
        /// </summary>
        public VideoFolder(VideoManager owner, long id, MediaFolderCategory category)
        {
            this.owner = owner;
            this.list = new VideoList(this);
            this.Record.Id = id;
            this.Category = category;
        }

        /// <summary>
        /// Used when a stored record is wrapped; Category is left at its default value and Title
        /// stays null.
        /// </summary>
        public VideoFolder(VideoManager owner, VideoFolderRecord record)
        {
            this.owner = owner;
            this.list = new VideoList(this);
            this.Record = record;
        }
        #endregion

        #region data member
        private VideoManager owner;
        private VideoList list;
        #endregion

        #region property
        IVideoList IVideoFolder.Items
        {
            get { return list; }
        }
        #endregion

        #region IVideoFolder 成员

        public VideoManager Owner
        {
            get { return owner; }
        }
        public VideoList Items
        {
            get { return list; }
        }
        #endregion

        #region IMediaFolder 成员

        /// <summary>
        /// Returns the record's long id boxed as object.
        /// </summary>
        public object Id
        {
            get { return this.Record.Id; }
        }

        public MediaFolderCategory Category { get; set; }

        public string Path
        {
            get { return null; }
        }

        public MediaAttributes Attributes
        {
            get { throw new NotImplementedException(); }
        }

        public string Title
        {
            get;
            set;
        }

        #endregion

        #region IBaseFolder 成员

        /// <summary>
        /// Accepts the folder's own changes first, then calls AcceptChanges on its video list, so
        /// one call commits the folder and its items.
        /// </summary>
        public override void AcceptChanges()
        {
            base.AcceptChanges();
            list.AcceptChanges();
        }

        #endregion
        #region IMobileItemSync 成员

        public IAsyncTask GetThumbnail(Stream destStream, System.Drawing.Size resolution, SyncCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion

        #region IMobileWriteSync

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region VideoFolderRecord
        /// <summary>
        /// Persisted state of a folder: only the id is kept here, while Category and Title live on
        /// VideoFolder.
        /// </summary>
        internal class VideoFolderRecord : DataRecord
        {
            public VideoFolderRecord()
            {
            }

            public long Id { get; set; }
        }
        #endregion
    }
    #endregion

    #region VideoList
    internal class VideoList : DataItemList<Video, IVideo>, IVideoList
    {
        #region ctor/init
        /// <summary>
        /// The owning folder is set once here and not changed afterwards.
        /// </summary>
        public VideoList(VideoFolder folder)
        {
            this.folder = folder;
        }
        #endregion

        #region data member

        private VideoFolder folder;
        #endregion

        #region IVideoList 成员

        public IVideo Add(string destFileName)
        {
            throw new NotImplementedException();
        }

        public IVideo Add(string destFileName, MediaCategoryType category)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The explicit IVideoList members forward to the base list, exposing Video entries as
        /// IVideo.
        /// </summary>
        IVideo IVideoList.this[int index]
        {
            get { return base[index]; }
        }

        void IVideoList.Clear()
        {
            base.Clear();
        }

        bool IVideoList.Remove(IVideo value)
        {
            return base.Remove(value);
        }

        void IVideoList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }
        #endregion
    }
    #endregion
}
