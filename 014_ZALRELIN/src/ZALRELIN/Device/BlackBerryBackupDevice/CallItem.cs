/*
 * Wraps one stored call-log record as a call item whose getters convert the stored fields when
 * read. Times are kept in the record as UTC and returned as local time. Durations are kept as
 * seconds and returned as a TimeSpan.
 */
using System;
using System.Drawing.Imaging;
using System.Xml.Serialization;

using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;
using ZALRELIN.Common;
using ZALRELIN.Common.Threading;


namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class CallItem : DeviceObject<CalllogRecord>, ICallItem
	{
		private CalllogManager owner;
		/// <summary>
		/// Adopts an already loaded record as it is, so no time or duration conversion happens on
		/// this path.
		/// </summary>
		public CallItem(CalllogManager owner, CalllogRecord callLog)
		{
			this.owner = owner;
			base.Record = callLog;
		}

		/// <summary>
		/// Converts the inputs to their stored form: the time goes to UTC, and the duration becomes
		/// seconds with any fraction, e.g. 1 min 30 s becomes 90.0.
		/// </summary>
		public CallItem(CalllogManager owner, string number, DateTime time, TimeSpan duration, CallType calltype) {
			this.owner = owner;
			base.Record.Number = number;
			base.Record.Time = Util.LocalToUtc(time);
			base.Record.Duration = duration.TotalSeconds;
			base.Record.CallType = calltype;
		}

		public string Number {
			get { return Record.Number; }
		}

		public DateTime Time {
			get { return Util.UtcToLocal(Record.Time); }
		}

		public TimeSpan Duration {
			get { return TimeSpan.FromSeconds(Record.Duration); }
		}

		public CallType CallType {
			get { return Record.CallType; }
		}

		public int ContactId {
			get { return Record.ContactId; }
		}

		public string ContactName {
			get { return Record.ContactName; }
		}
		#region IIntIdKeyDataItem 成员

		public int Id {
			get {
				return Record.Id;
			}
			set {
				Record.Id = value;
			}
		}

		#endregion

		#region IMobileItemSync 成员

		/// <summary>
		/// The explicit interface form forwards to the inherited Save, so callers holding only the
		/// sync interface reach the same save path.
		/// </summary>
		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState)
		{
			return this.Save(callback, userState);
		}

		#endregion
	}
}
