namespace ZALRELIN.Device
{
    public enum CalendarEventTransparency
    {
        /// <summary>
        /// Busy is 0, so an unset transparency reads as Busy.
        /// </summary>
        Busy,
        Free,
        // Names other versions' files give the members above.
        Opaque = Busy,
        // Members only other versions' files name.
        Unkonwn = 2,
    }
}
