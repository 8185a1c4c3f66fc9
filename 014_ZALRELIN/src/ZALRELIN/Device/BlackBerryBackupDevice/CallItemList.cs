/*
 * Holds the call log read from a BlackBerry backup file. OnLoad empties the list and asks the
 * device's FileManager for the CalllogRecord entries. It wraps each entry in a CallItem and
 * remembers the largest id seen, so that Add can number new items after it. Find scans by id, and
 * both Save overloads throw NotImplementedException.
 */
using System;
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice
{
	class CallItemList : ReadSyncDataItemList<CallItem, ICallItem>, ICallItemList
	{
		private CalllogManager owner;

		public CallItemList(CalllogManager owner)
		{
			this.owner = owner;
		}

		public MobileSyncMethods SupportSyncMethods
		{
			get { return MobileSyncMethods.None; }
		}

		protected override bool OnLoad(AsyncTask task, object userState)
		{
			// Emptied first so a reload does not duplicate items; maxId is not reset, so ids
			// handed out by Add keep rising across reloads.
			this.ListClear();

			var records = this.owner.Device.FileManager.LoadContent<CalllogRecord>();
			if (records != null)
			{
				foreach (var record in records)
				{
					CallItem item = new CallItem(this.owner, record);
					this.ListAdd(item);
					item.AcceptChanges();
					// Example: records with ids 3, 9 and 5 leave maxId at 9, so the next Add gives
					// id 10.
					if (item.Id > this.maxId)
						this.maxId = item.Id;
				}
			}
			else
			{ }
			return true;
		}

		/// <summary>
		/// Ids count up from the highest id handed out by this method or loaded, starting at 1.
		/// </summary>
		public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
		{
			CallItem item = new CallItem(this.owner, number, time, duration, calltype); ;
			// The compound assignment updates maxId first and uses the new value as the id.
			item.Id = this.maxId += 1;
			this.Add(item);
			return item;
		}

		/// <summary>
		/// A linear scan that returns the first item with the id, or null when none matches.
		/// </summary>
		public ICallItem Find(int id)
		{
			ICallItem info = null;
			foreach (ICallItem item in this)
			{
				if (item.Id == id)
				{
					info = item;
					break;
				}
			}
			return info;
		}

		private const string CallListName = "Calllogs.list";

		#region ICallItemList 成员

		public new IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
		{
			throw new NotImplementedException();
		}

		public new IAsyncTask Save(SyncCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}


		#endregion

		/// <summary>
		/// The explicit ICallItemList members pass straight through to the base list.
		/// </summary>
		ICallItem ICallItemList.this[int index]
		{
			get { return base[index]; }
		}

		void ICallItemList.Clear()
		{
			base.Clear();
		}

		bool ICallItemList.Remove(ICallItem value)
		{
			return base.Remove(value);
		}

		void ICallItemList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		private int maxId;
	}
}
