/*
 * A note whose title, content, author, summary, times, MIME type, encryption flag and id are all
 * kept in a NoteRecord, with its attachments held in a NoteAttachmentList. A new note gets the
 * current time for both timestamps and "text/plain" as its MIME type. A loaded note rebuilds an
 * attachment object for each stored attachment record and accepts it. Saving a single note writes
 * nothing; notes are written together by NoteItemList.OnSave.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class NoteItem : DataItem<NoteRecord>, INoteItem
    {
        private NotesManager owner;
        /// <summary>
        /// Owned by this note; NoteItemList.OnSave copies its records into Record.Attachments
        /// before writing.
        /// </summary>
        private NoteAttachmentList attachments;

        public NoteItem(NotesManager owner, string title, string content)
        {
            this.owner = owner;
            this.attachments = new NoteAttachmentList(this);
            this.Record.Title = title;
            this.Record.Content = content;
            // Both timestamps get the same local DateTime.Now value.
            this.Record.CreateTime = this.Record.ModifiedTime = DateTime.Now;
            this.Record.MimeType = "text/plain";
        }

        public NoteItem(NotesManager owner, NoteRecord record)
            : base(record)
        {
            this.owner = owner;
            this.attachments = new NoteAttachmentList(this);
            // A null Attachments array just leaves the list empty.
            if (record.Attachments != null)
            {
                foreach (NoteAttachmentRecord attach in record.Attachments)
                {
                    NoteAttachment noteAttach = new NoteAttachment(this, attach);
                    this.attachments.ListAdd(noteAttach);
                    // Accepted so that loaded attachments do not count as changes.
                    noteAttach.AcceptChanges();
                }
            }
        }

        public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
        {
            // No write happens here; the returned dummy task is built with false and the given
            // handler and state.
            return new DummyAsyncTask(false, completed, userState);
        }

        public void Assign(Object src)
        {
            // Nothing is copied unless src is an INoteItem. MimeType, Encryption, Id and
            // attachments are never copied.
            INoteItem note = src as INoteItem;
            if (note != null)
            {
                this.Title = note.Title;
                this.Author = note.Author;
                this.Content = note.Content;
                this.CreationTime = note.CreationTime;
                this.ModifiedTime = note.ModifiedTime;
                this.Summary = note.Summary;
            }
        }
        
        /// <summary>
        /// 获取管理该Note的管理器
        /// </summary>
        public NotesManager Owner
        {
            get { return this.owner; }
        }

        #region INote Members

        public DateTime CreationTime
        {
            get { return this.Record.CreateTime; }
            set { this.Record.CreateTime = value; }
        }

        public DateTime ModifiedTime
        {
            get { return this.Record.ModifiedTime; }
            set { this.Record.ModifiedTime = value; }
        }

        public string Author
        {
            get { return this.Record.Author; }
            set { this.Record.Author = value; }
        }

        public string Summary
        {
            get { return this.Record.Summary; }
            set { this.Record.Summary = value; }
        }

        public string Title
        {
            get { return this.Record.Title; }
            set { this.Record.Title = value; }
        }

        public string Content
        {
            get { return this.Record.Content; }
            set { this.Record.Content = value; }
        }

        public string MimeType
        {
            get { return this.Record.MimeType; }
            set { this.Record.MimeType = value; }
        }

        public bool Encryption
        {
            get { return this.Record.Encryption; }
            set { this.Record.Encryption = value; }
        }

        #endregion

        #region INoteItem Members

        /// <summary>
        /// Returns the same list object as the public Attachments property.
        /// </summary>
        INoteAttachmentList INoteItem.Attachments
        {
            get { return this.attachments; }
        }

        #endregion

        #region NoteItem Members

        public NoteAttachmentList Attachments
        {
            get { return this.attachments; }
        }

        #endregion

        #region IIntIdKeyDataItem Members

        /// <summary>
        /// Set by NoteItemList.Add for new notes; loaded notes keep the id from their record.
        /// </summary>
        public int Id
        {
            get { return this.Record.Id; }
            set { this.Record.Id = value; }
        }

        #endregion
    }
}
