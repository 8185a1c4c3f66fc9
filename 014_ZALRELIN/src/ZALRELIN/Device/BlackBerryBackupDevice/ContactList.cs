/*
 * Loads the contacts from a backup. OnLoad clears the list, wraps each contact record, tracks the
 * highest id and accepts changes. Then it loads the group records, tags each with account
 * "BlackBerry" and adds it to owner.Groups, and finally adds one local account to owner.Accounts.
 * Add hands out ids above the loaded maximum. The Find methods search by id or phone number.
 * OnSave does nothing.
 */
using ZALRELIN;
using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerryBackupDevice.Properties;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class ContactList : ReadWriteSyncItemList<Contact, IContact>, IContactList {
		private ContactManager owner;
		private const string ContactListName = "Contacts.list";
		private int maxId = 0;

		public ContactList(ContactManager owner) {
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			// Clears the list first, so a reload replaces the contacts that were there.
			this.ListClear();

			Serialization.ContactRecord[] records = owner.Device.FileManager.LoadContent<Serialization.ContactRecord>();

			// A null result means no contacts; loading still goes on to the groups and the
			// account.
			if (records != null) {
				foreach (Serialization.ContactRecord record in records) {
					Contact contact = new Contact(owner, record);
					ListAdd(contact);
					if (contact.Id > maxId) {
						maxId = contact.Id;
					}
					contact.AcceptChanges();
				}
			}

			Serialization.ContactGroupRecord[] groupRecords = owner.Device.FileManager.LoadContent<Serialization.ContactGroupRecord>();
			foreach (Serialization.ContactGroupRecord groupRecord in groupRecords) {
				ContactGroup group = new ContactGroup(owner, groupRecord);
				// The group's AccountName matches the name of the account created below.
				group.AccountName = "BlackBerry";
				group.AccountType = "BlackBerry";
				owner.Groups.Add(group);
				group.AcceptChanges();
			}

			IContactAccount account = new ContactAccount("BlackBerry", "Local", AccountKind.Phone, true);
			owner.Accounts.Add(account);

			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {
			return true;
		}

		/// <summary>
		/// Example: if the loaded ids are 2 and 5, maxId is 5, so the next Add gets 6 and the one
		/// after gets 7.
		/// </summary>
		public new Contact Add() {
			Contact contact = new Contact(owner);
			// Ids count up from maxId, which loading raises to the highest id read from the backup.
			contact.Id = ++maxId;

			base.Add(contact);
			return contact;
		}

		IContact IContactList.Add() {
			return this.Add();
		}

		/// <summary>
		/// Add has already assigned the id; this overload only fills the three name parts.
		/// </summary>
		public IContact Add(string givenName, string middleName, string familyName) {
			Contact contact = this.Add();
			contact.GivenName = givenName;
			contact.MiddleName = middleName;
			contact.FamilyName = familyName;
			return contact;
		}

		public IContact Find(int id) {
			foreach (IContact contact in this) {
				if (contact.Id == id) {
					return contact;
				}
			}
			return null;
		}

		/// <summary>
		/// Checks each contact's phone numbers in list order using Common.PhoneNumberUtils.compare
		/// with false as the third argument. Returns the first contact with any matching number, or
		/// null.
		/// </summary>
		public IContact FindByNumber(string number) {
			foreach (Contact contact in this) {
				foreach (IContactNormalProperty normalProperty in contact.PhoneNumbers) {
					if (Common.PhoneNumberUtils.compare(normalProperty.Value, number, false)) {
						return contact;
					}
				}
			}
			return null;
		}

		IContact IContactList.this[int index] {
			get { return base[index]; }
		}

		void IContactList.RemoveAt(int index) {
			base.RemoveAt(index);
		}
	}
}
