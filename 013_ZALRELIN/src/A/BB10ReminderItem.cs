/*
 * Plain record pairing a reminder id with its lead time in minutes.
 */
namespace A
{
    public class BB10ReminderItem
    {
	    public int Id;

	    public int Minutes;
	}
}
