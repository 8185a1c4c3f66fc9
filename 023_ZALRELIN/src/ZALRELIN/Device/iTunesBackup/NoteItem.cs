/*
 * Represents one note from a backup as a BaseNoteRecord plus its owning NotesManager. New notes
 * get a random id, while notes built from a record keep the record's id. Assign copies six fields
 * from any INoteItem and ignores any other source.
 */
using System;
using xn = System.Xml.Linq.XName;
using xe = System.Xml.Linq.XElement;
using xa = System.Xml.Linq.XAttribute;
using System.Security.Cryptography;

using ZALRELIN.Serialization;
using ZALRELIN.Device.Base;

using ZALRELIN.Device.Plist;

namespace ZALRELIN.Device.iTunesBackup
{
    class NoteItem : BaseNoteItem<BaseNoteRecord>
    {
        private NotesManager owner;

        public NoteItem(NotesManager owner)
        {
            this.owner = owner;
            // The seed is a Guid hash and Next() yields a non-negative int; ids are random and not
            // checked for uniqueness against the list.
            this.Record.id = new Random(Guid.NewGuid().GetHashCode()).Next();
        }
        internal NoteItem(NotesManager owner, BaseNoteRecord record) : base(record) { this.owner = owner; }

        public IAsyncTask Save(SyncItemCompletedHandler callback, object userState)
        {
            throw new NotImplementedException();
        }


        public void Assign(object src)
        {
            // A source that is not an INoteItem leaves this note unchanged.
            INoteItem r = src as INoteItem;
            if(r!=null)
            {
                this.Title = r.Title;
                this.Content=r.Content;

                this.Summary=r.Summary;
                this.Author=r.Author;
                this.CreationTime = r.CreationTime;
                this.ModifiedTime = r.ModifiedTime;
            }
        }

        public NotesManager Owner
        {
            get { return owner; }
        }
    }
}
