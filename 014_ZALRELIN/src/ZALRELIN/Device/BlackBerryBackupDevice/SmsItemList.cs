/*
 * Holds the messages of one thread and reports changes back to that thread: adding, removing or
 * replacing a message marks a synced thread as modified. Load and save do no work and report
 * success. New messages take ids from a counter held by the list. The convenience Add also fills
 * in the type, number, body, current time and unsent state.
 */
using System;
using System.Xml.Serialization;

using ZALRELIN.Common;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	using Util = ZALRELIN.Device.Backup.Util;

	internal class SmsItemList : ReadWriteSyncItemList<SmsItem, ISmsItem>, ISmsItemList {
		private SmsThread thread;
		/// <summary>
		/// The highest id seen or handed out so far; only Add changes it.
		/// </summary>
		private int maxId;

		internal SmsItemList(SmsThread thread) {
			this.thread = thread;
		}

		public int UnreadCount {
			get {
				int count = 0;
				foreach (ISmsItem item in this) {
					if (!item.Read) {
						count++;
					}
				}
				return count;
			}
		}

		protected override void OnItemChanged(DataItemChangeEventArgs e) {
			base.OnItemChanged(e);
			switch (e.Action) {
				case DataItemAction.Add:
				case DataItemAction.Remove:
				case DataItemAction.Replace:
					// Only a thread in the Synced state is switched; a thread in any other state
					// is left as it is.
					if (thread.ItemState == DataItemState.Synced) {
						thread.SetModified();
					}
					break;
			}
		}

		/// <summary>
		/// Reads nothing; the thread list's load fills this list directly from the stored records.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState) {
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {
			return true;
		}

		/// <summary>
		/// A linear search that hides the base Find; the first item with the id wins, and it
		/// returns null when none matches.
		/// </summary>
		public new SmsItem Find(int id) {
			foreach (SmsItem item in this) {
				if (item.Id == id)
					return item;
			}
			return null;
		}

		ISmsItem ISmsItemList.Find(int id) {
			return this.Find(id);
		}
		#region Add
		/// <summary>
		/// Ids come from this list's own counter, starting at 1 for each thread and kept above the
		/// ids of the messages already in the list.
		/// </summary>
		public SmsItem Add() {
			SmsItem item = new SmsItem(thread);
			// Scans every item on each call, e.g. ids 2, 7 and 4 raise maxId to 7, and the new
			// item gets 8.
			foreach (SmsItem each in this) {
				if (each.Id > maxId)
					maxId = each.Id;
			}
			item.Id = ++maxId;
			this.Add(item);
			return item;
		}

		public SmsItem Add(SmsType smsType, string number, string body) {
			SmsItem item = this.Add();
			item.SmsType = smsType;
			item.Number = number;
			item.Body = body;
			item.Time = Util.LocalToUtc(DateTime.Now);
			item.SendState = SmsSendState.Unsent;
			return item;
		}

		ISmsItem ISmsItemList.Add(SmsType smsType, string number, string body) {
			return this.Add(smsType, number, body);
		}

		#endregion

		#region ISmsItemList members
		ISmsItem ISmsItemList.this[int index] {
			get { return base[index]; }
		}

		void ISmsItemList.Clear() {
			base.Clear();
		}

		bool ISmsItemList.Remove(ISmsItem value) {
			return base.Remove(value);
		}

		void ISmsItemList.RemoveAt(int index) {
			base.RemoveAt(index);
		}
		#endregion

	}


}
