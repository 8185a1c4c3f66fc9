/*
 * Music track on the backup device, backed by an AudioRecord. One constructor wraps a record that
 * has already been loaded, as MusicManager.OnLoad does. The other builds a new track from an id
 * and a full path, as MusicList.Add does. Both constructors derive StoreMedium from the device's
 * storage infos and the track's Path. The explicit interface members forward to the inherited
 * PlayableMedia members, so IAudio, IFileMedia, IBaseMedia and the other views all return the same
 * values.
 */
using System;
using System.IO;
using System.Drawing;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class Music : PlayableMedia<AudioRecord>, IAudio, IPlayableMedia, IMedia, IFileMedia, IBaseMedia, IBaseMetaInfo, IObjectIdKeyDataItem, IMobileItemSync
    {
        /// <summary>
        /// Both constructors dereference this owner straight away, so it must not be null.
        /// </summary>
        private MusicManager owner;

        public Music(MusicManager owner, AudioRecord record)
        {
            this.owner = owner;
            // The record is assigned before StoreMedium is computed from Path.
            this.Record = record;

            this.StoreMedium = Util.GetStoreMedium(this.owner.Device.StorageInfos, this.Path);
        }
        
        /// <summary>
        /// The base constructor receives fullName and category. MediaType is then set to Music
        /// whatever category is passed.
        /// </summary>
        public Music(MusicManager owner, long id, String fullName, MediaCategoryType category) 
        :  base(fullName, category)
        {
            this.owner = owner;
            this.Id = id;
            this.MediaType = MediaType.Music;

            this.StoreMedium = Util.GetStoreMedium(this.owner.Device.StorageInfos, this.Path);
        }

        /// <summary>
        /// Looked up through the owner's device on every access rather than being stored.
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return owner.Device.FileManager;
            }
        }

        #region IAudio Members
        /// <summary>
        /// Exposes the inherited Duration through IPlayableMedia.
        /// </summary>
        double IPlayableMedia.Duration
        {
            get { return this.Duration; }
        }
        #endregion

        #region IPlayableMedia Members

        MediaCategoryType IMedia.Category
        {
            get { return this.Category; }
        }

        #endregion

        #region IFileMedia Members

        String IFileMedia.FileName
        {
            get { return this.FileName; }
        }

        String IFileMedia.Path
        {
            get { return this.Path; }
        }

        String IFileMedia.Extension
        {
            get { return this.Extension; }
        }

        String IFileMedia.MimeType
        {
            get { return this.MimeType; }
        }

        StoreMedium IFileMedia.StoreMedium
        {
            get { return this.StoreMedium; }
        }

        MediaAttributes IFileMedia.Attributes
        {
            get { return this.Attributes; }
        }

        /// <summary>
        /// Open, Get, Put and the thumbnail calls each forward unchanged to the inherited
        /// implementations.
        /// </summary>
        Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options)
        {
            return this.Open(mode, options);
        }

        IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return this.Get(storage, completed, userState);
        }

        IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return this.Put(source, completed, userState);
        }

        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return this.GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return this.SetThumbnail(source, completed, userState);
        }

        #endregion

        #region IBaseMedia Members

        String IBaseMedia.Title
        {
            get { return this.Title; }
            set { this.Title = value; }
        }

        MediaType IBaseMedia.MediaType
        {
            get { return this.MediaType; }
        }

        Int64 IBaseMedia.Size
        {
            get { return this.Size; }
        }

        DateTime IBaseMedia.AddedTime
        {
            get { return this.AddedTime; }
        }

        DateTime IBaseMedia.ModifiedTime
        {
            get { return this.ModifiedTime; }
        }

        #endregion

        #region IMobileItemSync Members

        /// <summary>
        /// Goes to the inherited Save, so saving a single track follows the base class's behaviour.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }

        #endregion

        #region IBaseMetaInfo Members

        String IBaseMetaInfo.Artist
        {
            get { return this.Artist; }

            set { this.Artist = value; }
        }

        String IBaseMetaInfo.Album
        {
            get { return this.Album; }

            set { this.Album = value; }
        }

        String IBaseMetaInfo.Genre
        {
            get { return this.Genre; }

            set { this.Genre = value; }
        }

        int IBaseMetaInfo.Year
        {
            get { return this.Year; }

            set { this.Year = value; }
        }

        #endregion

        #region IObjectIdKeyDataItem Members

        /// <summary>
        /// The Id is returned boxed, and ObjectKeyDataItemList.Find compares it with Object.Equals.
        /// That comparison also checks the boxed type, so a boxed int never matches a boxed long of
        /// the same value.
        /// </summary>
        object IObjectIdKeyDataItem.Id
        {
            get { return this.Id; }
        }

        #endregion
    }   
}
