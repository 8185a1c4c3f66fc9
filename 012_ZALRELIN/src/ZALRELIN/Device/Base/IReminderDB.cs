using System;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.Base
{
    /// <summary>
    /// Reminder store contract, shaped like INotesDB but without attachments.
    /// </summary>
    public interface IReminderDB : IDisposable
    {
        /// <summary>
        /// Whether the DB file is present.
        /// </summary>
        bool Exists { get; }

        /// <summary>
        /// Return the items count.
        /// </summary>
        Int32 GetRemindersCount();

        /// <summary>
        /// Get the items.
        /// </summary>
        IList<BaseIOSReminderRecord> GetItems();


        /// <summary>
        /// Update an remindrs
        /// </summary>
        /// <returns>The executed count</returns>
        int UpdateRemindersItem(IReminder item);

        int ClearAll();
        void Commit();
    }
}
