/*
 * Represents one attachment of a backup note. It wraps a BaseIOSNoteAttachmentRecord and keeps a
 * reference to the owning NoteItem.
 */
using System;
using ZALRELIN.Multimedia;

using xn = System.Xml.Linq.XName;
using xe = System.Xml.Linq.XElement;
using xa = System.Xml.Linq.XAttribute;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    class NoteAttachment : BaseNoteAttachment<BaseIOSNoteAttachmentRecord>
    {
        private NoteItem owner;

        public NoteAttachment(NoteItem owner, string fileName): base(fileName)
        {
            this.owner = owner;
            // The seed comes from a new Guid's hash and Next() yields a non-negative int; distinct
            // attachments are not guaranteed distinct ids.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }

        /// <summary>
        /// Wraps a record read from storage and keeps the record's existing id.
        /// </summary>
        internal NoteAttachment(NoteItem owner, BaseIOSNoteAttachmentRecord record) : base(record) { this.owner = owner; }


     
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            throw new NotImplementedException();
        }

        internal AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        /// <summary>
        /// Only the base class copies state; an INoteAttachment source adds nothing further here.
        /// </summary>
        public override void Assign(object src)
        {
            base.Assign(src);

            INoteAttachment r = src as INoteAttachment;
            if(r!=null)
            {
            }
        }
    }
}
