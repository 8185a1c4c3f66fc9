namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	/// <summary>
	/// The contact groups of the backup, kept in their own property list file.
	/// </summary>
	internal class ContactGroupList : ReadWriteSyncItemList<ContactGroup, IContactGroup>, IContactGroupList {
		private const string GroupListName = "Groups.list";

		private ContactManager owner;
		private int maxId;

		public ContactGroupList(ContactManager owner) {
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			this.ListClear();
			GroupContent content = this.owner.Device.FileManager.LoadPList<GroupContent>(GroupListName);
			if (content != null && content.Groups != null) {
				foreach (ContactGroupRecord record in content.Groups) {
					ContactGroup group = new ContactGroup(record);
					this.ListAdd(group);
					group.AcceptChanges();
					this.maxId = Math.Max(this.maxId, record.Id);
				}
			}
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {
			GroupContent content = new GroupContent();
			content.Groups = this.GetRecords<ContactGroupRecord>();
			bool result = this.owner.Device.FileManager.SavePList(GroupListName, content);
			if (result) {
				this.AcceptChanges();
			}
			return result;
		}

		public IContactGroup Add() {
			ContactGroup group = new ContactGroup();
			group.Id = ++this.maxId;
			this.Add(group);
			return group;
		}

		public IContactGroup Add(string name) {
			IContactGroup group = this.Add();
			group.Name = name;
			return group;
		}

		public IContactGroup Find(int id) {
			foreach (IContactGroup group in this) {
				if (group.Id == id) {
					return group;
				}
			}
			return null;
		}

		public IContactGroup Find(string name) {
			foreach (IContactGroup group in this) {
				if (group.Name == name) {
					return group;
				}
			}
			return null;
		}

		IContactGroup IContactGroupList.this[int index] {
			get { return this[index]; }
		}

		void IContactGroupList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
	}
}
