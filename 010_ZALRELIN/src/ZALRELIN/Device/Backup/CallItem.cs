/*
 * Wraps one CalllogRecord as a call-log entry whose properties read and write the record directly.
 * Time is converted between local time and UTC, and duration between TimeSpan and seconds.
 * CallItemList builds these either around a loaded record or from call details for a new entry,
 * and saving goes through the inherited Save.
 */
namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	internal class CallItem : DeviceObject<CalllogRecord>, ICallItem, IMobileItemSync {
		private CalllogManager owner;

		public CallItem(CalllogManager owner, CalllogRecord callLog)
			: base() {
			this.owner = owner;
			this.Record = callLog;
		}

		/// <summary>
		/// Stores the time as UTC and the duration in seconds, so a 90-second TimeSpan is stored as
		/// 90.0. The Id is left for the caller to set, which CallItemList.Add does.
		/// </summary>
		public CallItem(CalllogManager owner, string number, DateTime time, TimeSpan duration, CallType calltype) {
			this.owner = owner;
			this.Record.Number = number;
			this.Record.Time = Util.LocalToUtc(time);
			this.Record.Duration = duration.TotalSeconds;
			this.Record.CallType = calltype;
		}

		/// <summary>
		/// After the base copy, copies only the editable fields from any ICallItem source. Number,
		/// Time, Duration and CallType have no setters here and are not copied by this override.
		/// </summary>
		public override void Assign(object source) {
			base.Assign(source);
			ICallItem item = source as ICallItem;
			if (item != null) {
				this.ContactId = item.ContactId;
				this.ContactName = item.ContactName;
				this.Location = item.Location;
				this.Read = item.Read;
			}
		}

		#region ICallItem Members

		public string Number {
			get { return this.Record.Number; }
		}

		public DateTime Time {
			// Converts the stored UTC value back to local time, reversing the conversion done in
			// the constructor.
			get { return Util.UtcToLocal(this.Record.Time); }
		}

		public TimeSpan Duration {
			get { return TimeSpan.FromSeconds(this.Record.Duration); }
		}

		public CallType CallType {
			get { return this.Record.CallType; }
		}

		public int ContactId {
			get {
				return this.Record.ContactId;
			}
			set {
				this.Record.ContactId = value;
			}
		}
		public string ContactName {
			get {
				return this.Record.ContactName;
			}
			set {
				this.Record.ContactName = value;
			}
		}

		public string Location {
			get {
				return this.Record.Location;
			}
			set {
				this.Record.Location = value;
			}
		}

		#endregion

		#region IRWIntIdKeyDataItem Members

		public int Id {
			get {
				return this.Record.Id;
			}
			set {
				this.Record.Id = value;
			}
		}
		#endregion

		#region ICallItem Members


		public bool Read {
			get {
				return this.Record.Read;
			}
			set {
				this.Record.Read = value;
			}
		}

		#endregion

		#region IMobileItemSync Members

		/// <summary>
		/// Explicit implementation that forwards to the inherited Save, so the item can be saved
		/// through the sync interface.
		/// </summary>
		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState) {
			return this.Save(completed, userState);
		}

		#endregion
	}
}
