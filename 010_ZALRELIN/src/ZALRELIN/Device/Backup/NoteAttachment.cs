/*
 * File attached to a note, backed by a NoteAttachmentRecord through the FileMedia base. It is
 * built either from a stored record, as NoteItem does when loading, or from a file name for a new
 * attachment. Its FileManager is reached through the owning note, then that note's NotesManager,
 * then the device. The explicit IFileMedia, IBaseMedia and IMobileItemSync members forward to the
 * inherited members.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;
using System.IO;
using System.Drawing;

namespace ZALRELIN.Device.Backup
{
    internal class NoteAttachment : FileMedia<NoteAttachmentRecord>, INoteAttachment, IFileMedia, IBaseMedia, IMobileItemSync
    {
        /// <summary>
        /// The FileManager getter dereferences this owner, so it must be set before any file
        /// operation runs.
        /// </summary>
        private NoteItem owner;

        public NoteAttachment(NoteItem owner, NoteAttachmentRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        public NoteAttachment(NoteItem owner, string fileName)
            : base(fileName)
        {
            this.owner = owner;
        }

        #region IIntIdKeyDataItem Members

        /// <summary>
        /// The id lives in the record, so it is saved along with the attachment's record when
        /// NoteItemList writes the notes.
        /// </summary>
        public int Id
        {
            get { return this.Record.Id; }
            set { this.Record.Id = value; }
        }

        #endregion
        #region IFileMedia Members

        public override FileManager FileManager
        {
            // Three references are followed on every access; a null at any step throws.
            get { return this.owner.Owner.Device.FileManager; }
        }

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
        /// Open, Get, Put and the thumbnail calls forward unchanged to the FileMedia base.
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
        /// Uses the inherited Save for this one attachment.
        /// </summary>
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }

        #endregion
    }
}
