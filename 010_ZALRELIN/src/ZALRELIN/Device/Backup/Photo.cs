/*
 * Represents one photo of a backup by wrapping a PhotoRecord, which holds its id, orientation,
 * location and resolution, while the inherited media base supplies name, path, size, times and
 * file access. A photo is built either from a record read during loading or from a new full name
 * and id handed out by PhotoList. It reaches the device's file manager through its folder, that
 * folder's manager and the device. Most interface members here only forward to inherited members.
 */
using System;
using System.IO;
using System.Drawing;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    using Path = System.IO.UnixPath;

    internal class Photo : Media<PhotoRecord>, IPhoto, IMedia, IFileMedia, IBaseMedia, IMobileItemSync {
        /// <summary>
        /// Parent folder, set by both constructors and never changed here; the FileManager property
        /// reads through it.
        /// </summary>
        private PhotoFolder folder;

        /// <summary>
        /// Used when loading: the record comes from the saved list and already carries its id, so
        /// nothing else is assigned.
        /// </summary>
        public Photo(PhotoFolder folder, PhotoRecord record) {
            this.folder = folder;
            this.Record = record;
        }

        /// <summary>
        /// Used for a new photo: base(fullName) sets up the name, then the id, which PhotoList
        /// takes from PhotoManager's shared counter, is written into the record.
        /// </summary>
        public Photo(PhotoFolder folder, long id, string fullName, MediaType mediaType,
            DateTime createTime, DateTime modifiedTime)
            : base(fullName) {
            this.folder = folder;
            this.Record.Id = id;
            this.MediaType = mediaType;
            this.AddedTime = createTime;
            this.ModifiedTime = modifiedTime;
        }

        /// <summary>
        /// Walks from the folder to its PhotoManager to the BackupDevice on each read, so photos
        /// use whatever file manager the device exposes.
        /// </summary>
        public override FileManager FileManager {
            get { return this.folder.Owner.Device.FileManager; }
        }

        #region IDataItem implementations
        /// <summary>
        /// base.Assign runs first. Only if the source is an IPhoto are orientation, location and
        /// resolution copied into the record; any other source leaves them as they were.
        /// </summary>
        public override void Assign(object source) {
            base.Assign(source);
            IPhoto src = source as IPhoto;
            if (src != null) {
                this.Record.Orientation = src.Orientation;
                this.Record.Latitude = src.Latitude;
                this.Record.Longitude = src.Longitude;
                this.Record.Resolution = src.Resolution;
            }
        }
        #endregion

        #region IPhoto properties implementations
        /// <summary>
        /// Read-only here; Assign is the only member of this class that changes it.
        /// </summary>
        public PhotoOrientation Orientation {
            get { return this.Record.Orientation; }
        }

        /// <summary>
        /// The record id is returned boxed, so a caller comparing it with Equals must use a value
        /// of the same type.
        /// </summary>
        public object Id {
            get { return this.Record.Id; }
        }

        /// <summary>
        /// Latitude, longitude and resolution are kept only in the record, which PhotoManager
        /// collects when it saves.
        /// </summary>
        public double Latitude {
            get { return this.Record.Latitude; }
            set { this.Record.Latitude = value; }
        }

        public double Longitude {
            get { return this.Record.Longitude; }
            set { this.Record.Longitude = value; }
        }

        public Size Resolution {
            get { return this.Record.Resolution; }
            set { this.Record.Resolution = value; }
        }
        #endregion
        #region IMedia implementations

        MediaCategoryType IMedia.Category {
            get { return Category; }
        }

        #endregion
        #region IFileMedia implementations

        /// <summary>
        /// These IFileMedia members only forward to the inherited media members, so behaviour
        /// changes belong there.
        /// </summary>
        string IFileMedia.FileName {
            get { return this.FileName; }
        }

        string IFileMedia.Path {
            get { return base.Path; }
        }

        string IFileMedia.Extension {
            get { return this.Extension; }
        }

        string IFileMedia.MimeType {
            get { return this.MimeType; }
        }

        StoreMedium IFileMedia.StoreMedium {
            get { return this.StoreMedium; }
        }

        MediaAttributes IFileMedia.Attributes {
            get { return this.Attributes; }
        }

        System.IO.Stream IFileMedia.Open(FileStreamAccess mode, FileOptions options) {
            return this.Open(mode, options);
        }

        IAsyncTask IFileMedia.Get(IFileConsumer storage, SyncCompletedHandler completed, object userState) {
            return this.Get(storage, completed, userState);
        }

        IAsyncTask IFileMedia.Put(IFileProvider source, SyncCompletedHandler completed, object userState) {
            return this.Put(source, completed, userState);
        }

        /// <summary>
        /// The requested resolution is passed through unchanged.
        /// </summary>
        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState) {
            return this.GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState) {
            return this.SetThumbnail(source, completed, userState);
        }
        #endregion

        #region IBaseMedia implemenations

        string IBaseMedia.Title {
            get { return this.Title; }
            set { this.Title = value; }
        }

        MediaType IBaseMedia.MediaType {
            get { return this.MediaType; }
        }

        long IBaseMedia.Size {
            get { return base.Size; }
        }

        DateTime IBaseMedia.AddedTime {
            get {
                return base.AddedTime;
            }
        }

        DateTime IBaseMedia.ModifiedTime {
            get {
                return base.ModifiedTime;
            }
        }

        #endregion

        #region IMobileItemSync implementations
        /// <summary>
        /// Saving a single photo uses the inherited Save; PhotoManager declares single-item sync as
        /// supported.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState) {
            return this.Save(completed, userState);
        }
        #endregion
    }
}
