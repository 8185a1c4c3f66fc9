namespace ZALRELIN.Device.Backup {
	using ZALRELIN.Device;
	using ZALRELIN.Device.Backup.Serialization;

	/// <summary>
	/// The contact accounts of the backup, kept in their own property list file.
	/// </summary>
	internal class ContactAccountList : ReadWriteSyncList<IContactAccount>, IContactAccountList {
		private const string AccountListName = "Accounts.list";

		private ContactManager owner;

		public ContactAccountList(ContactManager owner) {
			this.owner = owner;
		}

		protected override bool OnLoad(AsyncTask task, object userState) {
			this.Clear();
			AccountContent content = this.owner.Device.FileManager.LoadPList<AccountContent>(AccountListName);
			if (content != null && content.Accounts != null) {
				foreach (ContactAccountRecord record in content.Accounts) {
					this.Add(new ContactAccount(record));
				}
			}
			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {
			AccountContent content = new AccountContent();
			content.Accounts = new ContactAccountRecord[this.Count];
			for (int i = 0; i < this.Count; i++) {
				content.Accounts[i] = new ContactAccount(this[i]).Record;
			}
			return this.owner.Device.FileManager.SavePList(AccountListName, content);
		}

		public IContactAccount Add() {
			ContactAccount account = new ContactAccount(new ContactAccountRecord());
			this.Add(account);
			return account;
		}
	}

	internal class ContactAccount : IContactAccount, IAssignable<IContactAccount> {
		private ContactAccountRecord record;

		public ContactAccount(ContactAccountRecord record) {
			this.record = record;
		}

		public ContactAccount(IContactAccount source)
			: this(new ContactAccountRecord()) {
			this.Assign(source);
		}

		internal ContactAccountRecord Record {
			get { return this.record; }
		}

		public string Name {
			get { return this.record.Name; }
		}

		public string Type {
			get { return this.record.Type; }
		}

		public AccountKind Kind {
			get { return this.record.Kind; }
		}

		public bool CanAdd {
			get { return this.record.CanAdd; }
		}

		public void Assign(IContactAccount source) {
			this.record.Name = source.Name;
			this.record.Type = source.Type;
			this.record.Kind = source.Kind;
			this.record.CanAdd = source.CanAdd;
		}
	}
}
