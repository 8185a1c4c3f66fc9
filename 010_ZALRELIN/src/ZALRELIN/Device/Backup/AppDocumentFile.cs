/*
 * Represents one document file inside an app's document area on a backup device, with its data
 * kept in an AppDocumentFileRecord handled by the FileMedia base. It is created from a name when a
 * document is added, or from a stored record when the document list is reloaded. Transfers use the
 * file manager reached through the owning document item, that item's manager and the manager's
 * device. The explicit IFileMedia, IBaseMedia and IMobileItemSync members forward to the base
 * class, so the object works the same through any of those interfaces.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    /// <summary>
    /// A document on mobile appliation.
    /// </summary>
    internal class AppDocumentFile : FileMedia<AppDocumentFileRecord>, IAppDocumentFile, IFileMedia, IBaseMedia, IMobileItemSync
    {
        /// <summary>
        /// The owning app document item; every FileManager lookup goes through it, so a null owner
        /// makes file operations throw.
        /// </summary>
        private AppDocumentItem owner;
        private string localPath;
        /// <summary>
        /// Initialize document instance.
        /// </summary>
        /// <param name="fullName">Document name.</param>
        public AppDocumentFile(AppDocumentItem owner, string fullName) : base(fullName)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Initialize document instance.
        /// </summary>
        public AppDocumentFile(AppDocumentItem owner, AppDocumentFileRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        public AppDocumentItem Owner
        {
            get
            {
                return owner;
            }
        }

        /// <summary>
        /// 文件管理器
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                // The chain item, manager, device is walked on each call, so the file always uses
                // the FileManager the device exposes at that moment.
                return this.owner.Owner.Device.FileManager;
            }
        }

        #region IDocItem 成员

        string IFileMedia.FileName
        {
            get
            {
                return FileName;
            }
        }
        string IFileMedia.Path
        {
            get
            {
                return Path;
            }
        }
        string IFileMedia.Extension
        {
            get
            {
                return Extension;
            }
        }
        string IFileMedia.MimeType
        {
            get
            {
                return MimeType;
            }
        }
        StoreMedium IFileMedia.StoreMedium
        {
            get
            {
                return StoreMedium;
            }
        }
        MediaAttributes IFileMedia.Attributes
        {
            get
            {
                return Attributes;
            }
        }
        /// <summary>
        /// Forwards to the base Open with the same access mode and options.
        /// </summary>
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
            return this.GetThumbnail(storage, resolution, completed, userState);
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return this.SetThumbnail(source, completed, userState);
        }

        string IBaseMedia.Title
        {
            get
            {
                return Title;
            }
            set
            {
                // Writes through to the base Title, so the change lands on the same record the
                // base class saves.
                Title = value;
            }
        }
        MediaType IBaseMedia.MediaType
        {
            get
            {
                return MediaType;
            }
        }
        long IBaseMedia.Size
        {
            get
            {
                return Size;
            }
        }
        DateTime IBaseMedia.AddedTime
        {
            get
            {
                return AddedTime;
            }
        }
        DateTime IBaseMedia.ModifiedTime
        {
            get
            {
                return ModifiedTime;
            }
        }

        /// <summary>
        /// Maps the interface save to the base Save that takes an item-level completion handler.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }
        #endregion
    }
}
