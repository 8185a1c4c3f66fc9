/*
 * Lists how often a calendar event repeats, from no repetition through daily, working-day, weekly,
 * two-weekly, monthly-by-week, monthly and yearly, along with alias names that reuse those values.
 */
namespace ZALRELIN.Device
{
    public enum CalendarEventRepeatType
    {
        None,
        /// <summary>
        /// Never = 0 equals None and restarts the count, so EveryDay is 1, EveryWorkingDay 2, and
        /// so on up to EveryYear at 7.
        /// </summary>
        Never = 0,
        EveryDay,
        EveryWorkingDay,
        EveryWeek,
        EveryTwoWeeks,
        EveryMonthWeeks,
        EveryMonth,
        EveryYear,
        // Names other versions' files give the members above.
        RepeatOff = None, Null = None, Essentially_Never = None,
        Daily = EveryDay, RepeatDay = EveryDay, Day = EveryDay,
        WorkingDaily = EveryWorkingDay, Weekday = EveryWorkingDay,
        Weekly = EveryWeek, RepeatWeek = EveryWeek, Week = EveryWeek,
        Bi_Weekly = EveryTwoWeeks, BiWeekly = EveryTwoWeeks, RepeatBiWeek = EveryTwoWeeks,
        /// <summary>
        /// WeekDay equals EveryTwoWeeks (4), not EveryWorkingDay (2) as Weekday on the line above
        /// does, even though the two names differ only in case.
        /// </summary>
        WeekDay = EveryTwoWeeks,
        RepeatWeekOfMonth = EveryMonthWeeks,
        Monthly = EveryMonth, RepeatMonius = EveryMonth, Month = EveryMonth, MonthNthDay = EveryMonth,
        Yearly = EveryYear, RepeatYear = EveryYear, Year = EveryYear,
        // Members only other versions' files name.
        Custom = 8,
    }
}
