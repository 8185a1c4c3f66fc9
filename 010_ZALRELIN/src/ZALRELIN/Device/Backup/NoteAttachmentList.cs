using ZALRELIN.Device.Backup.Serialization;

namespace ZALRELIN.Device.Backup {
    /// <summary>
    /// Attachment list of one note. Load and save do nothing here and report success, so
    /// attachments only live in memory with their note.
    /// </summary>
    internal class NoteAttachmentList : ReadWriteSyncItemList<NoteAttachment, INoteAttachment>, INoteAttachmentList {
        private NoteItem owner;
        private int maxId;

        public NoteAttachmentList(NoteItem owner) {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState) {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState) {
            return true;
        }

        public INoteAttachment Add(string fileName) {
            NoteAttachment attachment = new NoteAttachment(this.owner, fileName);
            // Ids count up from the last one handed out in this list and are never reused. Loaded
            // attachments are counted too, so a new id is above every id already in the list.
            foreach (NoteAttachment existing in this) {
                if (existing.Id > this.maxId) {
                    this.maxId = existing.Id;
                }
            }
            attachment.Id = this.maxId = this.maxId + 1;
            this.Add(attachment);
            return attachment;
        }

        /// <summary>
        /// Linear scan. Returns null when no attachment has the id.
        /// </summary>
        public INoteAttachment Find(int id) {
            foreach (NoteAttachment attachment in this) {
                if (attachment.Id == id) {
                    return attachment;
                }
            }
            return null;
        }

        #region INoteAttachmentList implementations
        void INoteAttachmentList.RemoveAt(int index) {
            base.RemoveAt(index);
        }

        INoteAttachment INoteAttachmentList.this[int index] {
            get { return base[index]; }
        }
        #endregion
    }
}
