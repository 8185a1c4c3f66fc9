/*
 * Represents one file attached to an SMS item, storing its details in a MsgAttachmentRecord and
 * reaching file storage through the device that owns the item's thread. One constructor takes a
 * record that has already been loaded and strips leading slashes from its path. Another builds an
 * attachment from a title, file name and MIME type: it works out the media type if the caller
 * passes Unknown, then gives the file its own folder under "Attachments". Every explicit interface
 * member only forwards to the inherited FileMedia member of the same name.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class Attachment : FileMedia<MsgAttachmentRecord>,
        IAttachment, IFileMedia, IBaseMedia, IObjectIdKeyDataItem, IMobileItemSync
    {
        /// <summary>
        /// Used only to reach the device's FileManager through the thread that owns the item.
        /// </summary>
        private SmsItem owner;
        
        public Attachment(SmsItem owner)
        {
            this.owner = owner;
        }

        public Attachment(SmsItem owner, MsgAttachmentRecord record)
            : this(owner)
        {
            Record = record;

            // Stored paths may begin with '/', and TrimStart removes every leading slash so the
            // path becomes relative. For example, "/Attachments/ab/x.jpg" becomes
            // "Attachments/ab/x.jpg", which is the same form the building constructor produces.
            if (!string.IsNullOrEmpty(Record.Path))
            {
                Record.Path = Record.Path.TrimStart('/');
            }
        }
        

        /// <summary>
        /// The base constructor gets the file name after invalid characters are replaced, while the
        /// unchanged fileName is still used below to work out the media type.
        /// </summary>
        public Attachment(SmsItem owner, string title, string fileName, string mimeType, MediaType mediaType)
            : base(PathUtils.ReplaceFileNameInvalidChars(fileName))
        {
            this.owner = owner;

            Record.Title = title;
            
            // The media type is inferred only when the caller passes Unknown, and a non-empty MIME
            // type takes precedence over the file name's extension.
            if (mediaType == MediaType.Unknown)
            {
                if (!string.IsNullOrEmpty(mimeType))
                {
                    mediaType = MediaTypeHelper.MediaTypeByMimeType(mimeType);
                }
                else
                {
                    mediaType = MediaTypeHelper.MediaTypeByFileName(fileName);
                }
            }

            Record.MimeType = mimeType;
            Record.MediaType = mediaType;
            // No path is built for a null or empty file name. The "N" GUID format is 32 hex digits
            // without hyphens, so each attachment gets its own folder, for example Attachments/<32
            // hex digits>/<FileName>. Two attachments with the same file name therefore do not
            // collide.
            if (!string.IsNullOrEmpty(fileName))
            {
                Record.Path = UnixPath.Combine(basicPath, Guid.NewGuid().ToString("N"), Record.FileName);
            }
        }

        /// <summary>
        /// The device is reached through the chain owner.Thread.Owner.Device, so each of these
        /// links must be set before any file operation runs.
        /// </summary>
        public override FileManager FileManager
        {
            get
            {
                return owner.Thread.Owner.Device.FileManager;
            }
        }

        #region IDataItem
        object IObjectIdKeyDataItem.Id
        {
            get
            {
                return Record.Id;
            }
        }

        /// <summary>
        /// AttachmentList.Add sets this Id from its counter right after construction.
        /// </summary>
        public long Id
        {
            get
            {
                return Record.Id;
            }
            set
            {
                Record.Id = value;
            }
        }
        #endregion
        /// <summary>
        /// Because the field is static, it is initialized before any instance exists, so the
        /// constructor above can use it even though it is declared further down.
        /// </summary>
        private static readonly string basicPath = "Attachments";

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
    }
}
