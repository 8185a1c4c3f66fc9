/*
 * Holds all message threads of a device, rebuilds them from stored content on load and numbers new
 * threads from a running maximum. Loading clears the list and turns each stored thread record into
 * a thread and each of its message records into an item. It accepts changes on both, so freshly
 * loaded data starts out unmodified. Lookups are linear, by id or by a number array compared
 * through Utils.StringArrayEquals.
 */
using System;
using System.Xml.Serialization;

using ZALRELIN.Common;
using ZALRELIN.Common.Threading;
using ZALRELIN.Common.IO;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;


namespace ZALRELIN.Device.BlackBerryBackupDevice {
	
	internal class SmsThreadList : ReadSyncDataItemList<SmsThread, ISmsThread>, ISmsThreadList {
		private SMSManager owner;
		/// <summary>
		/// The highest thread id seen or given out; OnLoad raises it and every Add increments it.
		/// </summary>
		private int maxId;
		
		internal SmsThreadList(SMSManager owner) {
			this.owner = owner;
		}

		#region IMobileListSync 成员

		public MobileSyncMethods SupportSyncMethods {
			get {
				return MobileSyncMethods.None;
			}
		}

		#endregion

		#region IMobileReadSync 成员

		protected override bool OnLoad(AsyncTask task, object userState) {
			// Clearing first means a repeated load replaces the threads instead of appending
			// duplicates.
			base.ListClear();
			MsgThreadRecord[] threads = owner.Device.FileManager.LoadContent<MsgThreadRecord>();
			if (threads != null) {
				foreach (MsgThreadRecord tRecord in threads) {
					SmsThread thread = new SmsThread(owner, tRecord);
					base.ListAdd(thread);
					if (thread.Id > maxId)
						maxId = thread.Id;
					thread.AcceptChanges();
					// A thread stored without messages keeps its empty list.
					if (tRecord.Items == null)
						continue;
					foreach (MsgItemRecord iRecord in tRecord.Items) {
						SmsItem item = new SmsItem(thread, iRecord);
						// ListAdd is used for loaded messages; the message list's own id counter
						// catches up when its next Add scans them.
						thread.Items.ListAdd(item);
						item.AcceptChanges();
					}
				}
			}
			// Set even when no content was found, so an empty store still counts as synced.
			this.syncState = SyncState.Synced;
			return true;
		}

		#endregion

		#region Find
		ISmsThread ISmsThreadList.Find(int id) {
			return Find(id);
		}
		public SmsThread Find(int id) {
			foreach (SmsThread thread in this) {
				if (thread.Id == id)
					return thread;
			}
			return null;
		}
		
		ISmsThread ISmsThreadList.Find(string[] numbers) {
			return Find(numbers);
		}
		/// <summary>
		/// The first match wins; it returns null when no thread's numbers match.
		/// </summary>
		public SmsThread Find(string[] numbers) {
			foreach (SmsThread thread in this) {
				if (Utils.StringArrayEquals(thread.Numbers, numbers)) {
					return thread;
				}
			}
			return null;
		}
		#endregion

		#region Add

		/// <summary>
		/// The id passed in is replaced by ++maxId. OnLoad raises maxId to the highest loaded id,
		/// so new ids follow the loaded ones.
		/// </summary>
		ISmsThread ISmsThreadList.Add(int id, string[] numbers, DateTime lastTime) {
			SmsThread thread = new SmsThread(owner, id, numbers, lastTime);
			thread.Id = ++maxId;
			this.Add(thread);
			return thread;
		}

		ISmsThread ISmsThreadList.Add(int id) {
			// Passes an empty number, name and content with the current time; because the number
			// is empty, the constructor does no contact lookup.
			return this.Add(id, String.Empty, 0, String.Empty, String.Empty, DateTime.Now);
		}

		public SmsThread Add(int id, string number, int contactId, string name, string content, System.DateTime time) {
			SmsThread thread = new SmsThread(owner, id, number, contactId, name, content, time);
			// The constructor first stores the passed id, and this line overwrites it, e.g. after
			// threads 3 and 9 are loaded, the next Add yields 10 whatever id was given.
			thread.Id = ++maxId;
			this.Add(thread);
			return thread;
		}
		#endregion

		#region ISmsThreadList members
		ISmsThread ISmsThreadList.this[int index] {
			get { return base[index]; }
		}

		void ISmsThreadList.Clear() {
			base.Clear();
		}

		bool ISmsThreadList.Remove(ISmsThread value) {
			return base.Remove(value);
		}

		void ISmsThreadList.RemoveAt(int index) {
			base.RemoveAt(index);
		}
		#endregion
	}
}
