/*
 * Holds a backup's contact data in four lists (accounts, groups, property labels and contacts) and
 * tracks whether they have been loaded. Load runs the four list loads as one combined task and
 * sets the sync state from its result. PrepareSave uses that state to decide whether to load
 * before an upload, or clears everything for an overwrite. Statistics are delegated to the contact
 * list.
 */
namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device;

	internal class ContactManager : IContactManager, IMobilePrepareSaveSync, IMobileStatistics, IMobileResManager, IMobileReadSync {
		private BackupDevice device;

		private ContactList contactList;
		private ContactGroupList groupList;
		private ContactAccountList accountList;
		private ContactPropertyLabelList labelList;

		/// <summary>
		/// Set by OnLoaded and ClearAll; until one of them runs it holds the enum's default value.
		/// </summary>
		private SyncState syncState;

		public ContactManager(BackupDevice device) {
			this.device = device;
			this.contactList = new ContactList(this);
			this.groupList = new ContactGroupList(this);
			this.accountList = new ContactAccountList(this);
			this.labelList = new ContactPropertyLabelList(this);
		}


		#region IContactManager Members

		public IContactList Contacts {
			get { return this.contactList; }
		}

		public IContactGroupList Groups {
			get { return this.groupList; }
		}

		public IContactAccountList Accounts {
			get { return this.accountList; }
		}

		public IContactPropertyLabelList Labels {
			get { return this.labelList; }
		}

		public ContactCapacitabilities Capacitabibities {
			get { return (ContactCapacitabilities)0xff; }
		}

		#endregion

		public IAsyncTask Load(SyncCompletedHandler callback, object userState) {
			// OnLoaded is given to the combined task alongside the caller's callback. Sub-tasks
			// are added in the order accounts, groups, labels, contacts.
			MultiAsyncTask task = new MultiAsyncTask(new SyncCompletedHandler(OnLoaded), callback, null, userState);
			task.Add(accountList.GetLoadTask(null, null));
			task.Add(groupList.GetLoadTask(null, null));
			task.Add(labelList.GetLoadTask(null, null));
			task.Add(contactList.GetLoadTask(null, null));
			task.Start();
			return task;
		}

		/// <summary>
		/// Any result other than Success marks the data Empty, so a later Upload preparation will
		/// call Load again.
		/// </summary>
		private void OnLoaded(object sender, SyncCompletedEventArgs e) {
			if (e.Result == SyncResult.Success) {
				this.syncState = SyncState.Synced;
			} else {
				this.syncState = SyncState.Empty;
			}
		}

		/// <summary>
		/// Clears the lists on the calling thread before the task object is returned, then marks
		/// them Synced so a later Upload preparation does not reload the cleared data. Accounts and
		/// labels use Clear, while contacts and groups use ListClear.
		/// </summary>
		public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState) {
			this.accountList.Clear();
			this.contactList.ListClear();
			this.groupList.ListClear();
			this.labelList.Clear();
			this.syncState = SyncState.Synced;
			return new DummyAsyncTask(true, callback, userState);
		}

		public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
			switch (purpose) {
				case PurposeOfPrepareSave.Pack:
					return new DummyAsyncTask(true, completed, userState);
				case PurposeOfPrepareSave.Upload:
					if (this.SyncState == SyncState.Synced) {
						return new DummyAsyncTask(true, completed, userState);
					}
					return this.Load(completed, userState);
				case PurposeOfPrepareSave.Overwrite:
					return this.ClearAll(completed, userState);
				default:
					throw new ArgumentOutOfRangeException("Purpose");
			}
		}

		public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState) {
			return null;
		}

		public BackupDevice Device {
			get { return this.device; }
		}

		public SyncState SyncState {
			get { return this.syncState; }
		}

		/// <summary>
		/// Sum of the four list versions, so a change to any one list changes this value.
		/// </summary>
		public int SyncVersion {
			get { return this.accountList.SyncVersion + this.groupList.SyncVersion + this.labelList.SyncVersion + this.contactList.SyncVersion; }
		}

		public MobileSyncSupports SyncSupports {
			get { return (MobileSyncSupports.Load | MobileSyncSupports.Save); }
		}

		public IStatItem StatItem {
			get { return this.contactList.StatItem; }
		}

		/// <summary>
		/// Forwards to the contact list, which also supplies StatItem.
		/// </summary>
		public IAsyncTask LoadStat(SyncCompletedHandler completed, object userState) {
			return this.contactList.LoadStat(completed, userState);
		}
	}
}
