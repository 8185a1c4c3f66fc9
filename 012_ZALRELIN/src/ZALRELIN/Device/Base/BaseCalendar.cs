using System.Reflection;
using ZALRELIN.Device.Base;
namespace ZALRELIN.Device.Base {
	/// <summary>
	/// Pass-through wrapper over the record fields; the record's syncId has no property here.
	/// </summary>
	public abstract class BaseCalendar<T> : DataItem<T>, ICalendarData where T : BaseCalendarRecord, new() {
		public BaseCalendar() {
		}
		public BaseCalendar(T record) : base(record) {
		}

		public string AccountName {
			get { return this.Record.accountName; }
			set { this.Record.accountName = value; }
		}
		public string AccountType {
			get { return this.Record.accountType; }
			set { this.Record.accountType = value; }
		}
		public string Title {
			get { return this.Record.title; }
			set { this.Record.title = value; }
		}
		public int Id {
			get { return this.Record.id; }
			set { this.Record.id = value; }
		}
	}
	public class BaseCalendarRecord : DataRecord {
		//calendar表中对应的ID
		[Obfuscation]
		public string accountName;
		//对应日历类型
		[Obfuscation]
		public string accountType;
		//日历名称
		[Obfuscation]
		public string title;
		//ID
		[Obfuscation]
		public int id;
		//同步UUID
		[Obfuscation]
		public string syncId;
	}


}
