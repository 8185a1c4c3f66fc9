/*
 * Keeps an in-memory list of contact accounts and defines the account object it holds. The Add
 * overloads append a blank ContactAccount and then fill in its name. Find looks an account up by
 * name without regard to case. The load and save hooks read and write nothing and report success,
 * so the list holds whatever callers add. ContactAccount is a plain holder whose Assign and Clone
 * copy its fields from another account or into a new one.
 */
using System;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// Contact账户列表
    /// </summary>
    class ContactAccountList
        : ReadWriteSyncList<IContactAccount>,
          IContactAccountList
    {
        private const string AccountListName = "Accounts.list";
        private ContactManager owner;

        internal ContactAccountList(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Reads nothing and reports success, as does OnSave below.
        /// </summary>
        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        public ContactAccount Add()
        {
            // Appends a blank account through the inherited Add and returns the concrete type, so
            // callers fill in fields after it is already in the list.
            var account = new ContactAccount();
            this.Add(account);
            return account;
        }

        IContactAccount IContactAccountList.Add()
        {
            return Add();
        }

        public IContactAccount Add(string name)
        {
            // The account is already listed when its name is set; type, kind, Sync and CanAdd stay
            // at their defaults.
            ContactAccount account = Add();
            account.Name = name;
            return account;
        }

        public IContactAccount Find(string accountName)
        {
            foreach (var account in this)
            {
                // Culture-aware, case-insensitive match that returns the first hit in list order.
                // With accounts "Work" then "WORK", Find("work") returns "Work". It returns null
                // when nothing matches.
                if (string.Compare(account.Name, accountName, true) == 0)
                    return account;
            }

            return null;
        }

        #region IContactAccountList Members


        void IContactAccountList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IContactAccount IContactAccountList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }

    /// <summary>
    /// Holds one account's fields without checking them; the parameterless constructor leaves all
    /// of them at their defaults.
    /// </summary>
    class ContactAccount : IContactAccount
    {
        protected string name;
        protected string type;
        protected int sync;
        protected AccountKind kind;
        protected bool canAdd;

        public ContactAccount() { }

        public ContactAccount(string name, string type, AccountKind kind, bool canAdd)
        {
            this.name = name;
            this.type = type;
            this.kind = kind;
            this.canAdd = canAdd;
        }
        #region IContactAccount 成员

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        public string Type
        {
            get
            {
                return type;
            }
            set
            {
                type = value;
            }
        }

        public AccountKind Kind
        {
            get
            {
                return kind;
            }
            set
            {
                kind = value;
            }
        }

        public int Sync
        {
            get
            {
                return sync;
            }
            set
            {
                sync = value;
            }
        }

        public bool CanAdd
        {
            get
            {
                return canAdd;
            }
            set
            {
                canAdd = value;
            }
        }

        #endregion

        #region IMobileAssignable Members

        public void Assign(object src)
        {
            // A source that is not an IContactAccount is ignored. Sync is not copied, so this
            // object keeps its own value.
            IContactAccount source = src as IContactAccount;

            if (source != null)
            {
                this.name = source.Name;
                this.type = source.Type;
                this.kind = source.Kind;
                this.canAdd = source.CanAdd;
            }
        }

        #endregion

        

        #region ICloneable 成员

        public virtual object Clone()
        {
            // Shallow copy of all five fields, Sync included; as they are strings, an int, an enum
            // and a bool, setting the copy's properties leaves the original unchanged.
            ContactAccount account = (ContactAccount)this.MemberwiseClone();
            return account;
        }

        #endregion
    }
}
