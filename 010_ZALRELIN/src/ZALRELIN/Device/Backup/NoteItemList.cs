/*
 * List of notes stored on the device as a plist named Notes.list. Load rebuilds each NoteItem from
 * its record and keeps track of the highest id seen. Add gives each new note the next id. Save
 * puts each note's current attachment records into that note's record, writes the plist, and
 * accepts the changes only if the write succeeds.
 */
using System;
using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup
{
    internal class NoteItemList : ReadWriteSyncItemList<NoteItem, INoteItem>, INoteItemList
    {
        private const string NoteListName = "Notes.list";
        private NotesManager owner;

        /// <summary>
        /// Highest id handed out by Add or seen in loaded records; it starts at 0.
        /// </summary>
        private int maxId;

        public NoteItemList(NotesManager manager)
            : base()
        {
            this.owner = manager;
        }

        /// <summary>
        /// Attachment records are refreshed on every note's record before SavePList runs. The
        /// method returns SavePList's result.
        /// </summary>
        protected override Boolean OnSave(AsyncTask task, object userState)
        {
            NotesContent notesplist = new NotesContent();
            notesplist.Notes = this.GetRecords<NoteRecord>();

            foreach (NoteItem item in this)
            {
                Serialization.NoteRecord record = item.Record;
                record.Attachments = item.Attachments.GetRecords<Serialization.NoteAttachmentRecord>();
            }

            bool ret = this.owner.Device.FileManager.SavePList(NoteListName, notesplist);
            if (ret)
            {
                this.AcceptChanges();
            }

            return ret;
        }

        protected override Boolean OnLoad(AsyncTask task, object userState)
        {
            // maxId is not reset here, so after a reload new ids stay above every id seen before.
            this.ListClear();

            NotesContent notesplist = this.owner.Device.FileManager.LoadPList<NotesContent>(NoteListName);
            if (notesplist != null)
            {
                foreach (NoteRecord record in notesplist.Notes)
                {
                    NoteItem item = new NoteItem(this.owner, record);
                    this.ListAdd(item);
                    // Example: records with ids 3, 7 and 5 leave maxId at 7, so the next Add gives
                    // 8.
                    this.maxId = Math.Max(this.maxId, item.Id);

                    item.AcceptChanges();
                }
            }

            return true;
        }

        #region INoteItemList Members

        public INoteItem Add(string title, string content)
        {
            NoteItem item = new NoteItem(this.owner, title, content);
            // Ids count up past the highest id seen so far and are never reused after a
            // removal.
            item.Id = ++this.maxId;
            this.Add(item);
            return item;
        }

        public INoteItem Find(int id)
        {
            // A linear scan that returns the first note with a matching id, or null if there is
            // none; with duplicate ids the earlier note wins.
            foreach (INoteItem item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Forwards to the list's own RemoveAt.
        /// </summary>
        void INoteItemList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        INoteItem INoteItemList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
