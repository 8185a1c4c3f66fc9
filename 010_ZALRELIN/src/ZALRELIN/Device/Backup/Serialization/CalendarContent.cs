/*
 * Data shape of a stored calendar list: CalendarContent wraps an array of CalendarRecord entries,
 * each carrying an id, an account name and type, and a name.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System.Reflection;
	
	/**
	 * {
	 * 		Calendars:
	 * 		[
	 * 			{"Id", "AccountName", "AccountType", "Name"}
	 * 		]
	 * }
	 */
	class CalendarContent
	{
		[Obfuscation]
		public CalendarRecord[] Calendars;
	}
	
	class CalendarRecord : DataRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	AccountName;
		[Obfuscation]
		public string	AccountType;
		[Obfuscation]
		public string	Name;
	}
}
