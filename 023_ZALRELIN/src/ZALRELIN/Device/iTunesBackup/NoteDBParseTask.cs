/*
 * Runs as an AsyncTask that reads note records from a notes database and adds the new ones to the
 * owning NotesManager's list. NotesDB.GetDB picks a reader from the path and the device's OS
 * version, and the using block disposes it once the records are read. Records whose id is already
 * in the list are skipped.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    class NoteDBParseTask : AsyncTask
    {
        private NotesManager owner;
        private string dbPath;

        public NoteDBParseTask(NotesManager owner,string dbPath)
        {
            this.owner = owner;
            this.dbPath = dbPath;
        }

        protected override bool OnWork(object workUserState)
        {
            return LoadNoteDBInfo();
        }

        private bool LoadNoteDBInfo()
        {
            using (INotesDB dbHelper = NotesDB.GetDB(dbPath, owner.Device.DeviceInfo.OSVersionCode))
            {
                return LoadNotes(dbHelper);
            }
        }

        private bool LoadNotes(INotesDB dbHelper)
        {
            IList<BaseNoteRecord> records = dbHelper.GetItems();

            if (records != null && records.Count > 0)
            {
                foreach (BaseNoteRecord record in records)
                {
                    // Duplicate ids keep the first item added, so a repeated record in the
                    // database is ignored.
                    INoteItem item = owner.Notes.Find(record.id);

                    if (item != null)
                    {
                        continue;
                    }

                    NoteItem noteItem = new NoteItem(owner, record);
                    owner.Notes.ListAdd(noteItem);
                    noteItem.AcceptChanges();
                }
            }

            // Reports success even when the database returned null or no records.
            return true;
        }
    }
}
