/*
 * Data shape of a stored call log: CalllogContent wraps an array of CalllogRecord entries. Each
 * entry pairs a number, time, duration and call type with a contact id and name and a read flag.
 */
namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.Reflection;
	
	/**
	 * {
	 * 		Calllog:
	 * 		[
	 * 			{"Id", "Number", "CallType", "ContactId", "ContaceName", "Location", "Time", "Duration", "Read"}
	 * 		]
	 * }
	 */
	
	class CalllogContent
	{
		[Obfuscation]
		public CalllogRecord[] Calllog;
	}
	
	class CalllogRecord : DataRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public string	Number;
		[Obfuscation]
		public DateTime	Time;
		[Obfuscation]
		public double	Duration;
		[Obfuscation]
		public CallType	CallType;
		[Obfuscation]
		public int		ContactId;
		/// <summary>
		/// Named ContactName, whereas the block comment spells the key ContaceName.
		/// </summary>
		[Obfuscation]
		public string	ContactName;
		[Obfuscation]
		public string	Location;
		[Obfuscation]
		public bool		Read;
	}
}
