/*
 * Wraps one stored message thread together with the list of its messages; every constructor
 * creates that list, so Items is never null. The constructors either adopt a loaded record or
 * build a new one from an id, numbers and a time. The fullest constructor also resolves a display
 * name from the contacts. Time is kept in UTC inside the record. Accepting changes cascades to the
 * message list, while load, save and send return already-built tasks or nulls without touching
 * storage.
 */
using System;

using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class SmsThread : DataItem<MsgThreadRecord>, ISmsThread {
		private SMSManager owner;
		private SmsItemList sms;
		/// <summary>
		/// Only the fullest constructor sets this; the other two leave it false.
		/// </summary>
		private bool isAllThread;
		#region Constructors
		internal SmsThread(SMSManager owner, MsgThreadRecord msgThread) {
			this.owner = owner;
			base.Record = msgThread;
			// The list starts empty even when the record carries Items; the thread list's load
			// fills it from them.
			this.sms = new SmsItemList(this);
		}

		internal SmsThread(SMSManager owner, int id, string[] numbers, DateTime lastTime) {
			this.owner = owner;
			this.sms = new SmsItemList(this);
			base.Record.Id = id;
			base.Record.Numbers = numbers;
			base.Record.Time = Util.LocalToUtc(lastTime);
		}
		
		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time)
			: this(owner, id, number, contactId, name, content, time, false) {
		}
		
		/// <summary>
		/// Looks up a contact by number only when no name is given; the given name, or the one it
		/// finds, becomes the display name of the record.
		/// </summary>
		internal SmsThread(SMSManager owner, int id, string number, int contactId, string name, string content, DateTime time, bool isAllThread) {
			this.owner = owner;
			this.isAllThread = isAllThread;
			this.sms = new SmsItemList(this);
			base.Record.Id = id;
			base.Record.Snippet = content;
			base.Record.Time = Util.LocalToUtc(time);

			// A given name always wins. Only when the name is empty and a number exists does the
			// contact lookup run, supplying both the id and the full name.
			if (String.IsNullOrEmpty(name)) {
				if (!String.IsNullOrEmpty(number)) {
					IContact contact = owner.Device.ContactManager.Contacts.FindByNumber(number);
					if (contact != null) {
						contactId = contact.Id;
						name = contact.FullName;
					}
				}
				
			}
			// If no name was given and no contact was found, the display name stays the empty or
			// null name that was passed in.
			base.Record.DisplayName = name;
			// Numbers always holds exactly one entry here, even when number is null or empty.
			base.Record.Numbers = new string[] { number };
		}
		#endregion
		#region ISmsThread members
		ISmsItemList ISmsThread.Items {
			get {
				return this.sms;
			}
		}

		internal SMSManager Owner {
			get { return owner; }
		}
		
		/// <summary>
		/// Hides the base Id; the setter is internal, and the thread list uses it to renumber new
		/// threads.
		/// </summary>
		public new int Id {
			get { return Record.Id; }
			internal set {
				Record.Id = value;
			}
		}

		public int MessageCount {
			get { return Record.MessageCount; }
			set { Record.MessageCount = value; }
		}

		public int UnReadCount {
			get { return Record.UnReadCount; }
			set { Record.UnReadCount = value; }
		}

		public string Snippet {
			get { return Record.Snippet; }
			set { Record.Snippet = value; }
		}

		public DateTime Time {
			get { return Util.UtcToLocal(Record.Time); }
			set { Record.Time = Util.LocalToUtc(value); }
		}

		public bool AllRead {
			get { return Record.AllRead; }
			set { Record.AllRead = value; }
		}

		public string[] Numbers {
			get { return Record.Numbers; }
		}

		public string DisplayName {
			get { return Record.DisplayName; }
		}

		public SmsItemList Items {
			get { return sms; }
		}

		public bool IsAllThread {
			get { return isAllThread; }
		}

		public SmsContactName[] Names {
			get { return null; }
		}
		#endregion
		#region DataItem Members
		public override void AcceptChanges() {
			base.AcceptChanges();
			// Also accepts the message list's changes, so one call settles both the thread and its
			// messages.
			this.Items.AcceptChanges();
		}
		#endregion
		#region ISmsThread members
		public IAsyncTask Load(SyncCompletedHandler completed, object userState) {
			return new DummyAsyncTask(false, completed, userState);
		}

		public IAsyncTask Save(SyncItemCompletedHandler completed, object userState) {
			return new DummyAsyncTask(false, completed, userState);
		}

		public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task) {
			task = null;
			return null;
		}
		#endregion
	}

}
