/*
 * Represents one video in a backed-up video folder, with its details kept in a VideoRecord that
 * VideoManager saves and loads. One constructor wraps a record during loading. The other, used by
 * VideoList.Add, creates a video with a given id, full path and category and marks it as
 * MediaType.Video. File access goes through the device reached from the folder's manager. Assign
 * copies the common media fields through the base and then the resolution. The explicit interface
 * members forward to the inherited PlayableMedia members.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class Video : PlayableMedia<VideoRecord>,
        IVideo, IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IBaseMetaInfo, IObjectIdKeyDataItem, IMobileItemSync
    {
        private VideoFolder folder;
        
        /// <summary>
        /// Used when rebuilding videos from saved records: the record supplies every value, and
        /// MediaType is not set here.
        /// </summary>
        public Video(VideoFolder folder, VideoRecord record)
        {
            this.folder = folder;
            this.Record = record;
        }

        /// <summary>
        /// The base constructor receives the full path and category. The id comes from VideoList's
        /// counter, which skips ids already in use.
        /// </summary>
        public Video(VideoFolder folder, long id, string fullName, MediaCategoryType category)
            : base(fullName, category)
        {
            this.folder = folder;
            Record.Id = id;
            MediaType = MediaType.Video;
        }

        #region IMedia
        /// <summary>
        /// The device is reached through the chain folder.Owner.Device, so the folder and its
        /// manager must be set before any file operation.
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return folder.Owner.Device.FileManager;
            }
        }

        /// <summary>
        /// The base copies the common fields first. The resolution is then copied only when the
        /// source is an IVideo, and any other source leaves the current resolution unchanged.
        /// </summary>
        public override void Assign(object source)
        {
            base.Assign(source);

            IVideo o = source as IVideo;
            if (o != null)
            {
                Record.Resolution = o.Resolution;
            }
        } 
        #endregion

        #region IVideo

        /// <summary>
        /// Kept in the record, so VideoManager.OnSave writes it out with the rest of the video's
        /// data.
        /// </summary>
        public Size Resolution
        {
            get
            {
                return Record.Resolution;
            }
            set
            {
                Record.Resolution = value;
            }
        }
        #endregion

        #region IPlayableMedia
        /// <summary>
        /// This region and the ones after it only expose inherited members through explicit
        /// interface implementations.
        /// </summary>
        double IPlayableMedia.Duration
        {
            get { return Duration; }
        }

        MediaCategoryType IMedia.Category
        {
            get { return Category; }
        }
        #endregion

        
        #region IFileMedia
        string IFileMedia.FileName
        {
            get { return FileName; }
        }

        string IFileMedia.Path
        {
            get { return Path; }
        }

        string IFileMedia.Extension
        {
            get { return Extension; }
        }

        string IFileMedia.MimeType
        {
            get { return MimeType; }
        }

        StoreMedium IFileMedia.StoreMedium
        {
            get { return StoreMedium; }
        }

        MediaAttributes IFileMedia.Attributes
        {
            get { return Attributes; }
        }

        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return Open(mode, options);
        }

        IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return Get(storage, completed, userState);
        }

        IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return Put(source, completed, userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return SetThumbnail(source, completed, userState);
        }
        #endregion

        #region IBaseMedia
        string IBaseMedia.Title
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

        MediaType IBaseMedia.MediaType
        {
            get { return MediaType; }
        }

        long IBaseMedia.Size
        {
            get { return Size; }
        }

        DateTime IBaseMedia.AddedTime
        {
            get { return AddedTime; }
        }

        DateTime IBaseMedia.ModifiedTime
        {
            get { return ModifiedTime; }
        }
        #endregion


        #region IMobileItemSync
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return Save(completed, userState);
        }

        #endregion

        #region IBaseMetaInfo 成员

        string IBaseMetaInfo.Artist
        {
            get { return Artist; }
            set { Artist = value; }
        }

        string IBaseMetaInfo.Album
        {
            get { return Album; }
            set { Album = value; }
        }

        string IBaseMetaInfo.Genre
        {
            get { return Genre; }
            set { Genre = value; }
        }

        int IBaseMetaInfo.Year
        {
            get { return Year; }
            set { Year = value; }
        }
        #endregion

        #region IObjectIdKeyDataItem 成员

        /// <summary>
        /// The numeric Id is boxed, so lookups by key must pass the id with the same numeric type
        /// to match.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return Id; }
        }

        #endregion
    }
}
