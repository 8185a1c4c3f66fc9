/*
 * Wraps a ContactGroupRecord as a device group. Name, note, id and account fields read and write
 * the record directly. Membership is not stored: it is worked out on each read by scanning the
 * owner's contacts. MemberCount is a separate field that Members neither reads nor updates.
 */
using System.Collections.Generic;

using ZALRELIN.Device;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class ContactGroup : DeviceObject<Serialization.ContactGroupRecord>, IContactGroup {
		private ContactManager owner;
		private int memberCount;

		public ContactGroup(ContactManager owner) {
			this.owner = owner;
		}

		public ContactGroup(ContactManager owner, Serialization.ContactGroupRecord record)
			: this(owner) {
			Record = record;
		}

		public string Name {
			get { return Record.Name; }
			set { Record.Name = value; }
		}

		public string Note {
			get { return Record.Note; }
			set { Record.Note = value; }
		}

		public int MemberCount {
			get { return memberCount; }
			set { memberCount = value; }
		}

		/// <summary>
		/// Walks every contact in owner.Contacts and each of its group properties. A contact is
		/// added when a property's GroupId equals this group's Id, and the break stops a contact
		/// with two matching properties from being added twice. The cost grows with contacts times
		/// group properties on every read.
		/// </summary>
		public IContact[] Members {
			get {
				int id = Id;
				List<IContact> members = new List<IContact>();

				foreach (Contact contact in owner.Contacts) {
					foreach (IContactGroupProperty property in contact.Groups) {
						if (property.GroupId == id) {
							members.Add(contact);
							break;
						}
					}
				}
				return members.ToArray();
			}
		}

		public int Id {
			get { return Record.Id; }
			set { Record.Id = value; }
		}

		public string AccountName {
			get { return Record.AccountName; }
			set { Record.AccountName = value; }
		}

		public string AccountType {
			get { return Record.AccountType; }
			set { Record.AccountType = value; }
		}

		/// <summary>
		/// The explicit interface member forwards to the Save inherited from DeviceObject.
		/// </summary>
		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler callback, object userState) {
			return Save(callback, userState);
		}
	}
}
