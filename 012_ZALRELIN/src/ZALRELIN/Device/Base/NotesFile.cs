/*
 * Defines the record and the generic base class for note attachments. BaseNoteAttachmentRecord
 * adds an integer id to the file-media record. BaseNoteAttachment<T> exposes that id as Id, and
 * its explicit IFileMedia and IBaseMedia members forward to the inherited BaseFileMedia<T> members
 * of the same name.
 */
using System;
using System.Data.Common;

namespace ZALRELIN.Device.Base
{
    public class BaseNoteAttachmentRecord : BaseFileMediaRecord
    {
        public int id;
    }

    /// <summary>
    /// T must be such a record with a parameterless constructor; all three constructors pass
    /// straight through to BaseFileMedia&lt;T&gt;.
    /// </summary>
    public abstract class BaseNoteAttachment<T> : BaseFileMedia<T>, INoteAttachment
        where T : BaseNoteAttachmentRecord, new()
    {
        #region  construct method

        public BaseNoteAttachment() 
            : base()
        {
        }

        public BaseNoteAttachment(string fileName)
            : base(fileName)
        {
        }

        public BaseNoteAttachment(T record)
            : base(record)
        {
        }

        #endregion

        #region IIntIdKeyDataItem接口实现
        /// <summary>
        /// Stored in the record itself, so setting Id replaces Record.id and anything else that
        /// holds the same record sees the change.
        /// </summary>
        public int Id
        {
            get
            {
                return Record.id;
            }
            set
            {
                Record.id = value;
            }
        }
        #endregion

        #region IMobileItemSync接口实现
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region IFileMedia接口实现
        System.IO.Stream IFileMedia.Open(FileStreamAccess mode, System.IO.FileOptions options)
        {
            throw new NotImplementedException();
        }

        IAsyncTask IFileMedia.Get(IFileConsumer storage,
            SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        IAsyncTask IFileMedia.Put(IFileProvider source,
            SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        IAsyncTask IFileMedia.GetThumbnail(IFileConsumer storage,
            System.Drawing.Size resolution,
            SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        IAsyncTask IFileMedia.SetThumbnail(IFileProvider source,
            SyncCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// These forward to the class's own members, so reading through IFileMedia gives the same
        /// values as the inherited properties.
        /// </summary>
        string IFileMedia.FileName { get { return this.FileName; } }
        string IFileMedia.Path { get { return this.Path; } }
        string IFileMedia.Extension { get { return this.Extension; } }
        string IFileMedia.MimeType { get { return this.MimeType; } }
        StoreMedium IFileMedia.StoreMedium { get { return this.StoreMedium; } }
        MediaAttributes IFileMedia.Attributes { get { return this.Attributes; } }
        #endregion

        #region IBaseMedia接口实现
        /// <summary>
        /// The setter writes through to the inherited Title, so a change made via IBaseMedia shows
        /// on the object directly.
        /// </summary>
        string IBaseMedia.Title
        {
            get
            {
                return this.Title;
            }
            set
            {
                this.Title = value;
            }
        }

        MediaType IBaseMedia.MediaType { get { return this.MediaType; } }
        long IBaseMedia.Size { get { return this.Size; } }
        DateTime IBaseMedia.AddedTime { get { return this.AddedTime; } }
        DateTime IBaseMedia.ModifiedTime { get { return this.ModifiedTime; } }
        #endregion
    }
}
