namespace ZALRELIN.Device.Backup {
	using System;
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	/// <summary>
	/// The contacts of the backup, kept with all their properties in one property list file.
	/// </summary>
	internal class ContactList : ReadWriteSyncItemList<Contact, IContact>, IContactList {
		private const string ContactListName = "Contacts.list";

		private ContactManager owner;
		private int maxId;

		public ContactList(ContactManager owner) {
			this.owner = owner;
		}

		/// <summary>
		/// A missing file leaves the list empty and still counts as loaded; contacts read from the
		/// file start out unchanged.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState) {
			this.ListClear();
			ContactContent content = this.owner.Device.FileManager.LoadPList<ContactContent>(ContactListName);
			if (content != null && content.Contacts != null) {
				foreach (ContactRecord record in content.Contacts) {
					Contact contact = new Contact(this.owner, record);
					this.ListAdd(contact);
					contact.AcceptChanges();
					this.maxId = Math.Max(this.maxId, record.Id);
				}
			}
			return true;
		}

		/// <summary>
		/// Writes the whole list again; the changes are accepted only when the file was written.
		/// </summary>
		protected override bool OnSave(AsyncTask task, object userState) {
			ContactContent content = new ContactContent();
			content.Contacts = this.GetRecords<ContactRecord>();
			bool result = this.owner.Device.FileManager.SavePList(ContactListName, content);
			if (result) {
				this.AcceptChanges();
			}
			return result;
		}

		/// <summary>
		/// A new contact takes the next id after the highest one loaded or added.
		/// </summary>
		public Contact Add() {
			Contact contact = new Contact(this.owner);
			contact.Id = ++this.maxId;
			this.Add(contact);
			return contact;
		}

		IContact IContactList.Add() {
			return this.Add();
		}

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
		/// The first contact with a phone number of the same digits ('+', spaces and dashes aside).
		/// </summary>
		public IContact FindByNumber(string number) {
			string digits = Digits(number);
			if (digits.Length == 0) {
				return null;
			}
			foreach (IContact contact in this) {
				foreach (IContactNormalProperty phone in contact.PhoneNumbers) {
					if (Digits(phone.Value) == digits) {
						return contact;
					}
				}
			}
			return null;
		}

		private static string Digits(string number) {
			System.Text.StringBuilder digits = new System.Text.StringBuilder();
			if (number != null) {
				foreach (char c in number) {
					if (char.IsDigit(c)) {
						digits.Append(c);
					}
				}
			}
			return digits.ToString();
		}

		IContact IContactList.this[int index] {
			get { return this[index]; }
		}

		void IContactList.RemoveAt(int index) {
			this.RemoveAt(index);
		}
	}
}
