/*
 * Keeps the contact accounts of a backup device in memory. Loading and saving do nothing and
 * report success, so the list holds only what callers add. Add creates a ContactAccount and
 * appends it, Add(name) builds on it, and Find looks up by name. ContactAccount is a plain holder
 * for name, type, kind, sync value and the can-add flag.
 */
using System;

using ICSharpCode.SharpZipLib.Zip;

using ZALRELIN.Device;
using ZALRELIN.Device.BlackBerryBackupDevice.Properties;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice {
	internal class ContactAccountList : ReadWriteSyncList<IContactAccount>, IContactAccountList {
		private ContactManager owner;
		private const string AccountListName = "Accounts.list";

		internal ContactAccountList(ContactManager owner) {
			this.owner = owner;
		}

		/// <summary>
		/// Reads nothing and returns true, so a load leaves the current entries untouched.
		/// </summary>
		protected override bool OnLoad(AsyncTask task, object userState) {

			return true;
		}

		protected override bool OnSave(AsyncTask task, object userState) {

			return true;
		}

		/// <summary>
		/// `new` hides the base Add so callers get the concrete ContactAccount; the explicit
		/// IContactAccountList.Add forwards here.
		/// </summary>
		public new ContactAccount Add() {
			ContactAccount account = new ContactAccount();

			base.Add(account);
			return account;
		}

		IContactAccount IContactAccountList.Add() {
			return this.Add();
		}

		public IContactAccount Add(string name) {
			ContactAccount account = this.Add();
			account.Name = name;
			return account;
		}

		/// <summary>
		/// Returns the first account whose name matches ignoring case, or null if none does; two
		/// null names compare equal.
		/// </summary>
		public IContactAccount Find(string accountName) {
			foreach (IContactAccount account in this) {
				if (string.Compare(account.Name, accountName, true) == 0)
					return account;
			}
			return null;
		}

		IContactAccount IContactAccountList.this[int index] {
			get { return base[index]; }
		}

		void IContactAccountList.RemoveAt(int index) {
			this.RemoveAt(index);
		}

	}

	internal class ContactAccount : IContactAccount {
		protected string name;
		protected string type;
		protected int sync;
		protected AccountKind kind;
		protected bool canAdd;

		public ContactAccount()
			: base() {
		}

		public ContactAccount(string name, string type, AccountKind kind, bool canAdd)
		{
			this.name = name;
			this.type = type;
			this.kind = kind;
			this.canAdd = canAdd;
		}

		public string Name {
			get { return this.name; }
			set { this.name = value; }
		}

		public string Type {
			get { return this.type; }
			set { this.type = value; }
		}

		public AccountKind Kind {
			get { return this.kind; }
			set { this.kind = value; }
		}

		public int Sync {
			get { return sync; }
			set { sync = value; }
		}

		public bool CanAdd {
			get { return canAdd; }
			set { canAdd = value; }
		}

		/// <summary>
		/// Copies name, type, kind and the can-add flag but not Sync, so the target keeps its own
		/// sync value.
		/// </summary>
		public void Assign(IContactAccount source) {
			name = source.Name;
			type = source.Type;
			kind = source.Kind;
			canAdd = source.CanAdd;
		}

		/// <summary>
		/// MemberwiseClone makes a shallow copy; the fields declared here are strings and value
		/// types, so the copy does not share mutable state with the source.
		/// </summary>
		public virtual object Clone() {
			ContactAccount result = (ContactAccount)MemberwiseClone();
			return result;
		}

	}
}
