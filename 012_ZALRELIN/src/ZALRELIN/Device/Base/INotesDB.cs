using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    public interface INotesDB : IDisposable
    {
        /// <summary>
        /// Whether the DB file is present.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Return the items count.
        /// </summary>
        Int32 GetNotesCount();

        /// <summary>
        /// Attachments are counted apart from notes. GetAttachments takes the id of the note that
        /// owns them.
        /// </summary>
        int GetNotesAttachmentsCount();
        IList<BaseIOSNoteAttachmentRecord> GetAttachments(int noteid);
        /// <summary>
        /// Get the items.
        /// </summary>
        IList<BaseNoteRecord> GetItems();


        /// <summary>
        /// Update an notes
        /// </summary>
        /// <returns>The executed count</returns>
        int UpdateNoteItem(INoteItem item);

        int ClearAll();
        void Commit();
    }
}
