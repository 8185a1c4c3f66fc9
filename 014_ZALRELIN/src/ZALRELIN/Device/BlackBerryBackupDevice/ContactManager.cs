/*
 * Owns a device's contact, group, account and property-label lists and tracks whether they are in
 * sync. Load runs the account, label and contact loads as one combined task, and its completion
 * sets the sync state to Synced or Failed; groups are not part of that task. ClearAll empties all
 * four lists at once, marks the state Synced, raises the sync version and returns an already-built
 * task.
 */
using ZALRELIN.Common;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.Backup.Serialization;
using ZALRELIN.Device.BlackBerryBackupDevice.Serialization;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class ContactManager : IContactManager, IMobileReadSync, IMobileClearAll {
		private BlackBerryDevice device;
		private ContactList contactList;
		private ContactGroupList groupList;
		private ContactAccountList accountList;
		private ContactPropertyLabelList labelList;

		/// <summary>
		/// Only OnLoaded and ClearAll change this.
		/// </summary>
		private SyncState syncState;
		/// <summary>
		/// Counts ClearAll calls; no other code here changes it.
		/// </summary>
		private int syncVersion;

		public ContactManager(BlackBerryDevice device) {
			this.device = device;
			this.contactList = new ContactList(this);
			this.groupList = new ContactGroupList(this);
			this.accountList = new ContactAccountList(this);
			this.labelList = new ContactPropertyLabelList(this);
		}

		public IContactList Contacts {
			get { return this.contactList; }
		}
		/// <summary>
		/// 分组列表
		/// </summary>
		public IContactGroupList Groups {
			get { return this.groupList; }
		}

		public IContactAccountList Accounts {
			get { return accountList; }
		}

		public IContactPropertyLabelList Labels {
			get { return this.labelList; }
		}

		public ContactCapacitabilities Capacitabibities {
			get {
				return ContactCapacitabilities.Grouping | ContactCapacitabilities.Querying
					 | ContactCapacitabilities.Sending | ContactCapacitabilities.Receiving;
			}
		}

		public BlackBerryDevice Device {
			get { return device; }
		}

		public SyncState SyncState {
			get { return syncState; }
		}
		public int SyncVersion {
			get { return syncVersion; }
		}
		#region IMobileSync members
		public MobileSyncSupports SyncSupports {
			get { return MobileSyncSupports.Read | MobileSyncSupports.Write; }
		}
		#endregion
		#region IMobileReadSync members
		public ZALRELIN.Common.Threading.IAsyncTask Load(SyncCompletedHandler callback, object userState) {
			// OnLoaded is passed to the combined task together with the caller's callback, so the
			// sync state follows the overall result.
			MultiAsyncTask task = new MultiAsyncTask(new SyncCompletedHandler(this.OnLoaded), callback, null, userState);
			// The account and label loads are added ahead of the contact load.
			task.Add(accountList.GetLoadTask(null, null));
			task.Add(labelList.GetLoadTask(null, null));
			task.Add(contactList.GetLoadTask(null, null));
			task.Start();
			return task;
		}

		void OnLoaded(object sender, SyncCompletedEventArgs e) {
			// Any result other than Success leaves the manager Failed, not only an outright error.
			if (e.Result == SyncResult.Success) {
				this.syncState = SyncState.Synced;
			} else {
				this.syncState = SyncState.Failed;
			}
		}
		#endregion
		#region IMobileClearAll Members
		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState) {
			this.accountList.Clear();
			this.contactList.ListClear();
			this.groupList.ListClear();
			this.labelList.Clear();
			this.syncState = SyncState.Synced;
			++this.syncVersion;
			// The lists are already cleared synchronously above; the task, built with true, only
			// reports back to the callback.
			return new DummyAsyncTask(true, callback, userState);
		}
		#endregion
	}
}
