/*
 * Reminder record plus the uid and uuid strings that ReminderDB's Fill copies from the database.
 */
namespace ZALRELIN.Device.Base
{
	public class BaseIOSReminderRecord : BaseReminderRecord
	{
		public string uid;
		public string uuid;
	}
}
