/*
 * Keeps the call-log list of a backup, loading it from and saving it to a property-list file
 * through the device's file manager. Loading rebuilds every item from the file and remaps call
 * types for one kind of device. It also tracks the highest id so that Add can hand out new ids.
 * The explicit ICallItemList members forward to the base list.
 */
namespace ZALRELIN.Device.Backup {
	using System;
	using System.Collections.Generic;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	internal class CallItemList : ReadWriteSyncItemList<CallItem, ICallItem>, ICallItemList {
		/// <summary>
		/// Name of the property-list file that OnLoad reads and OnSave writes.
		/// </summary>
		private const string CallListName = "Calllogs.list";

		private CalllogManager owner;
		/// <summary>
		/// Highest Id seen in OnLoad or issued by Add. ListClear in OnLoad does not reset it, so
		/// within this class it only grows.
		/// </summary>
		private int maxId;
		public CallItemList(CalllogManager owner) {
			this.owner = owner;
		}

		/// <summary>
		/// Writes all records as one CalllogContent. Changes are accepted only when the write
		/// succeeds, so a failed save keeps them pending.
		/// </summary>
		protected override bool OnSave(AsyncTask task, object userState) {
			CalllogContent listcontent = new CalllogContent();
			listcontent.Calllog = this.GetRecords<CalllogRecord>();

			bool rsp = this.owner.Device.FileManager.SavePList(CallListName, listcontent);
			if (rsp) {
				this.AcceptChanges();
			}
			return rsp;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			// 备份出的通话记录没有指示通话类型，需要推算一下
			this.ListClear();
			CalllogContent listcontent = this.owner.Device.FileManager.LoadPList<CalllogContent>(CallListName);
			if (listcontent != null) {
				if(listcontent.Calllog != null) {
					// The remapping applies only when the original platform is Linux and the
					// manufacturer is not Apple, compared ignoring case.
					bool kindle3 = this.owner.Device.DeviceInfo.OriginalOSPlatform == MobilePlatformID.Linux
						&& !String.Equals(this.owner.Device.DeviceInfo.Manufacturer, "Apple", StringComparison.OrdinalIgnoreCase);
					foreach (CalllogRecord logrecord in listcontent.Calllog) {
						if (kindle3) {
							// Example: a record read as ConnectIn becomes UndialOut. UnConnectIn
							// with a duration of 12 becomes ConnectIn, while with 0 it stays
							// UnConnectIn. UndialOut with a positive duration becomes ConnectOut.
							// Other types are left as read.
							switch (logrecord.CallType) {
								case CallType.ConnectIn:
									logrecord.CallType = CallType.UndialOut;
									break;
								case CallType.UnConnectIn:
									if (logrecord.Duration > 0) {
										logrecord.CallType = CallType.ConnectIn;
									} else {
										logrecord.CallType = CallType.UnConnectIn;
									}
									break;
								case CallType.UndialOut:
									if (logrecord.Duration > 0) {
										logrecord.CallType = CallType.ConnectOut;
									} else {
										logrecord.CallType = CallType.UndialOut;
									}
									break;
								case CallType.ConnectOut:
									logrecord.CallType = CallType.ConnectOut;
									break;
								case CallType.Rejected:
									logrecord.CallType = CallType.Rejected;
									break;
							}
						}
						CallItem logitem = new CallItem(this.owner, logrecord);
						this.ListAdd(logitem);
						this.maxId = Math.Max(this.maxId, logitem.Id);
						// Marks the freshly loaded item as unchanged so it is not treated as a
						// pending edit.
						logitem.AcceptChanges();
					}
				}
				return true;
			}
			// A missing file is not an error: both branches report success, and the list is left
			// empty.
			return true;
		}

		public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype) {
			CallItem item = new CallItem(this.owner, number, time, duration, calltype);
			// Ids are handed out from a counter that is raised to the highest id seen while loading,
			// so an added call gets the next unused id.
			item.Id = ++this.maxId;
			this.Add(item);
			return item;
		}

		/// <summary>
		/// Linear search by Id that returns null when no item matches.
		/// </summary>
		public ICallItem Find(int id) {
			ICallItem ret = null;
			foreach (ICallItem item in this) {
				if (item.Id == id) {
					ret = item;
					break;
				}
			}
			return ret;
		}

		bool ICallItemList.Contains(ICallItem value) {
			return Contains(value);
		}

		void ICallItemList.Clear() {
			Clear();
		}

		bool ICallItemList.Remove(ICallItem value) {
			return Remove(value);
		}

		void ICallItemList.RemoveAt(int index) {
			RemoveAt(index);
		}

		ICallItem ICallItemList.this[int index] {
			get { return this[index]; }
		}
	}
}
