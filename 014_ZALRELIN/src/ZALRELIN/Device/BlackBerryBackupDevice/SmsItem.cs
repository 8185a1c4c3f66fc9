/*
 * Wraps one stored message record as a message item bound to the thread that holds it. Most
 * properties read and write the record directly. Time is converted between local time outside and
 * UTC in the record. ThreadId comes from the owning thread rather than from the record. Save
 * writes nothing and returns an already-built task created with false.
 */
using System;
using System.Resources;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	using IO = System.IO;
	
	internal class SmsItem : DataItem<MsgItemRecord>, ISmsItem {
		private SmsThread thread;

		/// <summary>
		/// Copies the thread's id into the new record so it matches its thread from the start.
		/// </summary>
		internal SmsItem(SmsThread thread) {
			this.thread = thread;
			base.Record.ThreadId = thread.Id;
		}

		internal SmsItem(SmsThread thread, string toNumber, string content, SmsType smsType) {
			this.thread = thread;
			base.Record.Number = toNumber;
			base.Record.Content = content;
			base.Record.SmsType = smsType;
			base.Record.ThreadId = thread.Id;
		}

		/// <summary>
		/// Takes a loaded record unchanged, so its stored ThreadId is kept even if it differs from
		/// the thread's Id.
		/// </summary>
		internal SmsItem(SmsThread thread, MsgItemRecord record) {
			this.thread = thread;
			base.Record = record;
		}
		#region IMsgItem members
		public int Id {
			get { return Record.Id; }
			internal set {
				Record.Id = value;
			}
		}
		
		public string Number {
			get { return Record.Number; }
			set { Record.Number = value; }
		}
			
		public string Body {
			get { return Record.Content; }
			set { Record.Content = value; }
		}

		public SmsType SmsType {
			get { return Record.SmsType; }
			set { Record.SmsType = value; }
		}

		public DateTime Time {
			get { return Util.UtcToLocal(Record.Time); }
			// Stored as UTC: the setter converts the local time it is given, and the getter
			// converts it back.
			set { Record.Time = Util.LocalToUtc(value); }
		}
		
		public SmsSendState SendState {
			get { return Record.SendState; }
			set { Record.SendState = value; }
		}
		
		public string ContactId {
			get { return Record.ContactId; }
			set { Record.ContactId = value; }
		}
		
		public int ThreadId {
			// Reads the live thread, so the result follows later changes to the thread's Id; it is
			// 0 when the item has no thread.
			get { 
				if (this.thread != null)
					return thread.Id; 
				else
					return 0;
			}
		}

		public bool Locked {
			get { return Record.Locked; }
			set { Record.Locked = value; }
		}
		
		public bool Read {
			get { return Record.Read; }
			set { Record.Read = value; }
		}

		public IAttachmentList Attachments {
			get { return null; }
		}

		public string Subject {
			get {
				return string.Empty;
			}
		}
		#endregion
		#region ISmsItem members
		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) {
			return new DummyAsyncTask(false, completed, userState);
		}
		#endregion
	}
}
