namespace ZALRELIN.Device
{
    public enum CalendarEventStatus
    {
        /// <summary>
        /// Tentative is 0, so an unset status reads as Tentative.
        /// </summary>
        Tentative,
        Confirmed,
        Cancelled,
        // Names other versions' files give the members above.
        Busy = Confirmed,
        Free = Tentative,
    }
}
