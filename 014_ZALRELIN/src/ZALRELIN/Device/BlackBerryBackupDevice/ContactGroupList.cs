/*
 * Holds the contact groups. OnLoad reads every group record through the owner's file manager,
 * wraps each one and adds it with ListAdd, while maxId records the highest id seen. Add gives each
 * new group the next id after maxId. Find looks a group up by id or by exact name. OnSave does
 * nothing and reports success.
 */
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerryBackupDevice.Properties;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class ContactGroupList : ReadWriteSyncItemList<ContactGroup, IContactGroup>, IContactGroupList {
		private ContactManager owner;
		int maxId = 0;

		public ContactGroupList(ContactManager owner) {
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			Serialization.ContactGroupRecord[] recs = owner.Device.FileManager.LoadContent<Serialization.ContactGroupRecord>();

			foreach (Serialization.ContactGroupRecord record in recs) {
				ContactGroup group = new ContactGroup(owner, record);
				// AcceptChanges is called right after the group is wrapped, so the record as read
				// is the group's starting state.
				ListAdd(group);
				group.AcceptChanges();

				// Tracks the highest loaded id so new groups do not reuse it.
				if (group.Id > maxId) {
					maxId = group.Id;
				}
			}
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {
			return true;
		}

		/// <summary>
		/// Ids start at 1 and rise from maxId, which also tracks loaded groups, the ones the contact
		/// load puts in through Add(IContactGroup) included.
		/// </summary>
		public IContactGroup Add() {
			ContactGroup group = new ContactGroup(this.owner);
			// Rescans every group before each Add. Example: with groups 3 and 7 present and maxId
			// 0, the scan raises maxId to 7, so the new group gets id 8.
			foreach (IContactGroup each in this) {
				if (each.Id > maxId) {
					maxId = each.Id;
				}
			}
			group.Id = ++maxId;

			base.Add(group);
			return group;
		}

		public IContactGroup Add(string name) {
			IContactGroup group = Add();
			group.Name = name;
			return group;
		}

		/// <summary>
		/// Returns the first group with this id, or null if there is none.
		/// </summary>
		public IContactGroup Find(int id) {
			foreach (IContactGroup group in this) {
				if (group.Id == id) {
					return group;
				}
			}
			return null;
		}

		/// <summary>
		/// Uses ==, so the match is exact and case-sensitive, unlike the account lookup, which
		/// ignores case.
		/// </summary>
		public IContactGroup Find(string name) {
			foreach (IContactGroup group in this) {
				if (group.Name == name) {
					return group;
				}
			}
			return null;
		}

		IContactGroup IContactGroupList.this[int index] {
			get { return base[index]; }
		}

		void IContactGroupList.RemoveAt(int index) {
			base.RemoveAt(index);
		}
	}
}
