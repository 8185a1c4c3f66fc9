namespace ZALRELIN.Device
{
    public enum CalendarEventTransparency
    {
        /// <summary>
        /// Busy is 0, so an unset transparency reads as Busy.
        /// </summary>
        Busy,
        Free
    }
}
