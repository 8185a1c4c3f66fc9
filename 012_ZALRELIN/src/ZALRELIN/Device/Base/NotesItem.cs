/*
 * Defines the plain record for a note and a generic item wrapper around it. BaseNoteRecord holds
 * the fields that readers such as NotesDB8's Fill populate. BaseNoteItem<T> exposes them as
 * INoteItem properties whose getters and setters read and write the record's fields directly, with
 * no checks or conversions.
 */
using System;
using System.Data.Common;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Fields only; syncId has no property in BaseNoteItem&lt;T&gt; and can be reached only through
    /// the record.
    /// </summary>
    public class BaseNoteRecord : DataRecord
    {
        public int id;
        public string author;
        public string summary;
        public string title;
        public string content;
        public string mimetype;
        public bool encryption;
        public string syncId;
        public DateTime createTime;
        public DateTime modifiedTime;
    }

    /// <summary>
    /// T must derive from BaseNoteRecord and have a parameterless constructor; both constructors
    /// pass straight through to DataItem&lt;T&gt;.
    /// </summary>
    public abstract class BaseNoteItem<T> : DataItem<T>, INoteItem
        where T : BaseNoteRecord, new()
    {
        #region 构造函数
        public BaseNoteItem() 
            : base()
        {
        }

        public BaseNoteItem(T record)
            : base(record)
        {
        }
        #endregion

        #region IIntIdKeyDataItem接口实现
        /// <summary>
        /// Maps to record.id, which NotesDB8 fills from ZNOTE.Z_PK and NotesDB can overwrite with
        /// the last inserted row id.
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

        #region INoteItem接口实现
        /// <summary>
        /// Returned exactly as stored; for NotesDB8 records these come from local-time strings
        /// produced by its query.
        /// </summary>
        public DateTime CreationTime
        {
            get
            {
                return Record.createTime;
            }
            set
            {
                Record.createTime = value;
            }
        }

        public DateTime ModifiedTime
        {
            get
            {
                return Record.modifiedTime;
            }
            set
            {
                Record.modifiedTime = value;
            }
        }

        public String Author
        {
            get
            {
                return Record.author;
            }
            set
            {
                Record.author = value;
            }
        }

        public String Summary
        {
            get
            {
                return Record.summary;
            }
            set
            {
                Record.summary = value;
            }
        }

        public String Title
        {
            get
            {
                return Record.title;
            }
            set
            {
                Record.title = value;
            }
        }

        /// <summary>
        /// Holds whatever the filler put in; NotesDB8 stores tag-stripped body text, or the title
        /// when that text is empty.
        /// </summary>
        public String Content
        {
            get
            {
                return Record.content;
            }
            set
            {
                Record.content = value;
            }
        }
        
        public String MimeType
        {
            get
            {
                return Record.mimetype;
            }
            set
            {
                Record.mimetype = value;
            }
        }

        /// <summary>
        /// False for every record filled by NotesDB8.
        /// </summary>
        public Boolean Encryption
        {
            get
            {
                return Record.encryption;
            }
            set
            {
                Record.encryption = value;
            }
        }
        #endregion

        #region IMobileItemSync Members

        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        #endregion

        INoteAttachmentList INoteItem.Attachments
        {
            get { throw new NotImplementedException(); }
        }
    }
}
