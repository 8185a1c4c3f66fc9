using System;

namespace ZALRELIN.Device
{
    public interface IReminder
    {
        string Title { get; }
        string Description { get; }
        DateTime CreationTime { get; }
        DateTime ModifiedTime { get; }
        DateTime DueTime { get; }
        ReminderPriorityLevel Priority { get; }
        string List { get; }
        string Location { get; }
        string LocationTitle { get; }
        ReminderRepeatType Repeat { get; }
        int RepeatCount { get; }
        int RepeatInterval { get; }
        ReminderRepeatWeekOfMonth RepeatWeekOfMonth { get; }
        DayOfWeek RepeatWeekDay { get; }
        int[] RepeatDays { get; }
        DateTime EndRepeatTime { get; }
        int Id { get; }
        DataItemState ItemState { get; }
    }
}
