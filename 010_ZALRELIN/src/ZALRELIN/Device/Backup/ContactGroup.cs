namespace ZALRELIN.Device.Backup {
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	/// <summary>
	/// A contact group of the backup; contacts name it by its id.
	/// </summary>
	internal class ContactGroup : DeviceObject<ContactGroupRecord>, IContactGroup, IMobileItemSync {
		public ContactGroup() {
		}

		public ContactGroup(ContactGroupRecord record)
			: base(record) {
		}

		public int Id {
			get { return this.Record.Id; }
			set { this.Record.Id = value; }
		}

		public string Name {
			get { return this.Record.Name; }
			set { this.Record.Name = value; }
		}

		public string AccountName {
			get { return this.Record.AccountName; }
			set { this.Record.AccountName = value; }
		}

		public string AccountType {
			get { return this.Record.AccountType; }
			set { this.Record.AccountType = value; }
		}
	}
}
