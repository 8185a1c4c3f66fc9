namespace ZALRELIN.Device
{
    public enum CalendarEventRepeatType
    {
        None,
        /// <summary>
        /// Never shares value 0 with None, so the two compare equal; EveryDay is 1.
        /// </summary>
        Never = 0,
        EveryDay,
        EveryWorkingDay,
        EveryWeek,
        EveryTwoWeeks,
        EveryMonthWeeks,
        EveryMonth,
        EveryYear
    }
}
