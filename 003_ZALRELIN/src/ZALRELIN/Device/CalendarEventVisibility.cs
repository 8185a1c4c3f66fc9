/*
 * Lists the visibility levels of a calendar event, with Default at 0.
 */
namespace ZALRELIN.Device
{
    public enum CalendarEventVisibility
    {
        Default,
        Confidential,
        Private,
        Public
    }
}
