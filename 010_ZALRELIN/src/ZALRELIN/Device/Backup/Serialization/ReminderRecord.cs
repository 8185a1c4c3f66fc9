/*
 * Defines reminder data for serialization: RemindersContent holds an array of ReminderRecord, each
 * a DataRecord with several DateTime fields, repeat settings and location text.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Reflection;
using System.ComponentModel;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region RemindersContent
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class RemindersContent
    {
        public ReminderRecord[] Reminders;
    }
    #endregion

    #region ReminderRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class ReminderRecord : DataRecord
    {
        public int Id;
        public string Title;
        public string Description;
        public DateTime CreationTime;
        public DateTime ModifiedTime;
        public DateTime StartTime;
        public DateTime EndTime;
        public DateTime DueTime;
        public DateTime EndRepeatTime;
        public ReminderRepeatType Repeat;
        /// <summary>
        /// RepeatInterval, RepeatCount, RepeatDays, RepeatWeekOfMonth and RepeatWeekDay sit beside
        /// Repeat, and these types apply no rule that ties them to the chosen ReminderRepeatType.
        /// </summary>
        public int RepeatInterval;
        public int RepeatCount;
        public int[] RepeatDays;
        public ReminderRepeatWeekOfMonth RepeatWeekOfMonth;
        public DayOfWeek RepeatWeekDay;
        public ReminderPriorityLevel Priority;
        public string List;
        public string locationTitle;
        public string Location;
    }
    #endregion
}
