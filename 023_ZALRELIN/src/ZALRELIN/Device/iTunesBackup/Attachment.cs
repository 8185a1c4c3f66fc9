/*
 * Wraps one iOS message attachment record, held by the SmsItem it belongs to, and exposes it as
 * file media. Content and thumbnails go through a FileMediaHelper built on the record's local file
 * path or local preview path. The owning message keeps the attachment list, and Index looks this
 * object up in it. Each constructor first binds the message, then fills the record from explicit
 * values, from a file path, or by taking an existing record. Assign copies size and times from
 * another IAttachment into the record.
 */
using System;
using System.IO;
using System.Data.SQLite;
using System.Drawing;
using ZALRELIN.Device.DeviceManage;

namespace ZALRELIN.Device.iTunesBackup
{
    class Attachment : DataItem<ZALRELIN.Device.Base.IOSAttachmentRecord>, IAttachment
    {
        SmsItem smsItem;

        public Attachment(SmsItem smsItem)
        {
            this.smsItem = smsItem;
        }
        /// <summary>
        /// Chains to the one-argument constructor so the owning message is set before Record.From
        /// fills the record from the title, file name, MIME type and media type.
        /// </summary>
        public Attachment(SmsItem smsItem, string title, string fileName, string mimeType, MediaType mediaType)
            : this(smsItem)
        {
            Record.From(title, fileName, mimeType, mediaType);
        }
        public Attachment(SmsItem smsItem, string filePath)
            : this(smsItem)
        {
            Record.From(filePath);
        }
        /// <summary>
        /// Chains to the base constructor that takes the record instead of to this(smsItem), so it
        /// has to set smsItem itself.
        /// </summary>
        public Attachment(SmsItem smsItem, global::ZALRELIN.Device.Base.IOSAttachmentRecord newRecord)
            : base(newRecord)
        {
            this.smsItem = smsItem;
        }

        /// <summary>
        /// Copies only size, creation time and modification time; paths, names, MIME type and media
        /// type are left alone. Null, or an object that isn't an IAttachment, makes the as-cast
        /// yield null, and the call then changes nothing.
        /// </summary>
        public void Assign(Object src)
        {
            IAttachment iAttachment = src as IAttachment;
            if (iAttachment != null)
            {
                Record.fileSize = iAttachment.Size;
                Record.createTime = iAttachment.AddedTime;
                Record.modifiedTime = iAttachment.ModifiedTime;
            }
        }

        #region Save
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }
        #endregion


        #region IFileMedia Members

        /// <summary>
        /// Opens the file at LocalPath, the record's localPath, and not the preview file.
        /// </summary>
        public Stream Open(FileStreamAccess mode, FileOptions options)
        {
            return new FileMediaHelper(LocalPath).Open(mode, options);
        }

        public IAsyncTask Get(IFileConsumer storage, SyncCompletedHandler completed, object userState)
        {
            return new FileMediaHelper(LocalPath).Get(storage, completed, userState);
        }

        public IAsyncTask Put(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Unlike GetThumbnailImage below, this reads only the local preview path and has no
        /// fallback to the attachment file itself.
        /// </summary>
        public IAsyncTask GetThumbnail(IFileConsumer storage, Size resolution, SyncCompletedHandler completed, object userState)
        {
            return new FileMediaHelper(Record.locpreviewPath).GetThumbnail(storage, resolution, completed, userState);
        }

        public IAsyncTask SetThumbnail(IFileProvider source, SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Tries the preview file first, and only image attachments fall back to scaling the
        /// attachment file itself. For example, a video with no preview image returns null, while a
        /// photo with no preview returns a thumbnail of the photo. When the record's
        /// needFlipPreview is set, the result is mirrored horizontally in place before it is
        /// returned.
        /// </summary>
        public Image GetThumbnailImage(Size resolution)
        {
            Image image = new FileMediaHelper(Record.locpreviewPath).GetThumbnailImage(resolution);
            if (image == null && this.MediaType == MediaType.Image)
            {
                image = new FileMediaHelper(Record.localPath).GetThumbnailImage(resolution);
            }
            if (image != null && Record.needFlipPreview)
                image.RotateFlip(RotateFlipType.RotateNoneFlipX);
            return image; ;
        }
        #endregion

        public SmsItem SmsItem
        {
            get { return smsItem; }
        }
        /// <summary>
        /// Each read is a linear IndexOf search in the owning message's list, and the result is -1
        /// if the list does not contain this attachment.
        /// </summary>
        public int Index
        {
            get
            {
                return smsItem.Attachments.IndexOf(this);
            }
        }
        /// <summary>
        /// Measures the file on disk, unlike Size, which returns the stored record value. A null or
        /// empty path, a missing file, or any exception from FileInfo (such as a malformed path)
        /// gives 0 instead of throwing.
        /// </summary>
        public long LocalFileSize
        {
            get
            {
                if (String.IsNullOrEmpty(LocalPath))
                    return 0L;
                try
                {
                    FileInfo info = new FileInfo(LocalPath);
                    if (info.Exists)
                        return info.Length;
                }
                catch (Exception)
                {
                    return 0L;
                }
                return 0L;
            }
        }
        public string LocalPath
        {
            get { return Record.localPath; }
        }
        public string PreviewPath
        {
            get { return Record.previewPath; }
        }
        public string LocalPreviewPath
        {
            get { return Record.locpreviewPath; }
        }
        public string Guid
        {
            get { return Record.guid; }
        }
        public string MimeType
        {
            get { return Record.mimeType; }
        }
        public int Id
        {
            get { return Record.id; }
            set { Record.id = value; }
        }
        /// <summary>
        /// The key seen through IObjectIdKeyDataItem is the same integer record id, boxed as an
        /// object.
        /// </summary>
        object IObjectIdKeyDataItem.Id { get { return Record.id; } }
        public string Extension
        {
            get { return Record.extension; }
            set { Record.extension = value; }
        }
        public string FileName
        {
            get { return Record.fileName; }
            set { Record.fileName = value; }
        }
        /// <summary>
        /// Path and LocalPath read the same localPath field, but only Path can change it.
        /// </summary>
        public string Path
        {
            get { return Record.localPath; }
            set { Record.localPath = value; }
        }
        public StoreMedium StoreMedium
        {
            get { return StoreMedium.HardDisk; }
        }
        public MediaAttributes Attributes
        {
            get { return MediaAttributes.None; }
        }
        public string Title
        {
            get { return Record.text; }
            set { Record.text = value; }
        }
        public MediaType MediaType
        {
            get { return Record.mediaType; }
        }

        /// <summary>
        /// Every media type except Text counts as a file.
        /// </summary>
        public bool IsFile
        {
            get { return this.MediaType != MediaType.Text; }
        }

        public long Size
        {
            get { return Record.fileSize; }
        }
        public DateTime AddedTime
        {
            get { return Record.createTime; }
        }
        public DateTime ModifiedTime
        {
            get { return Record.modifiedTime; }
        }
   }
}
