/*
 * Keeps contact accounts in an in-memory list and offers creation and lookup helpers over it.
 * Loading and saving report success without reading or writing anything, so the list holds only
 * the accounts that callers add. Each Add overload goes through the parameterless one, which
 * creates a blank ContactAccount and appends it. Find scans in list order. ContactAccount is a
 * plain holder of name, type, kind, sync value and add flag, copied field by field in Assign or as
 * a whole in Clone.
 */
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerry
{
    internal class ContactAccountList : ReadWriteSyncList<IContactAccount>, IContactAccountList
    {
        private const string AccountListName = "Accounts.list";
        private ContactManager owner;

        internal ContactAccountList(ContactManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        #region IContactAccountList
        /// <summary>
        /// The new account starts with a null name and type, the default kind, sync 0 and canAdd
        /// false. The caller fills it in afterwards, as Add(string) does with the name.
        /// </summary>
        public ContactAccount Add()
        {
            ContactAccount a = new ContactAccount();
            this.Add(a);
            return a;
        }

        IContactAccount IContactAccountList.Add()
        {
            return this.Add();
        }

        public IContactAccount Add(string name)
        {
            ContactAccount a = this.Add();
            a.Name = name;
            return a;
        }

        /// <summary>
        /// Compares names ignoring case and returns the first match in list order, or null when
        /// none matches. Because string.Compare treats two nulls as equal, a null accountName finds
        /// the first account whose name was never set.
        /// </summary>
        public IContactAccount Find(string accountName)
        {
            foreach (IContactAccount a in this)
            {
                if (string.Compare(a.Name, accountName, true) == 0)
                {
                    return a;
                }
            }
            return null;
        }

        void IContactAccountList.RemoveAt(int index)
        {
            this.RemoveAt(index);
        }

        IContactAccount IContactAccountList.this[int index]
        {
            get { return this[index]; }
        }
        #endregion
    }

    internal class ContactAccount : IContactAccount
    {
        #region IContactAccount
        protected string name;
        protected string type;
        protected int sync;
        protected AccountKind kind;
        protected bool canAdd;

        public ContactAccount()
        {
        }

        public ContactAccount(string name, string type, AccountKind kind, bool canAdd)
        {
            this.name = name;
            this.type = type;
            this.kind = kind;
            this.canAdd = canAdd;
        }

        /// <summary>
        /// Copies name, type, kind and canAdd but not sync, so the target keeps its own sync value.
        /// A source that is null or not an IContactAccount leaves every field as it was.
        /// </summary>
        public void Assign(object src)
        {
            IContactAccount a = src as IContactAccount;
            if (a != null)
            {
                this.name = a.Name;
                this.type = a.Type;
                this.kind = a.Kind;
                this.canAdd = a.CanAdd;
            }
        }

        /// <summary>
        /// MemberwiseClone copies all five fields, sync included. Since they are strings and value
        /// types, changing the copy's properties leaves the original untouched.
        /// </summary>
        public virtual object Clone()
        {
            ContactAccount account = (ContactAccount)this.MemberwiseClone();
            return account;
        }

        public string Name
        {
            get
            {
                return this.name;
            }

            set
            {
                this.name = value;
            }
        }

        public string Type
        {
            get
            {
                return this.type;
            }

            set
            {
                this.type = value;
            }
        }

        public AccountKind Kind
        {
            get
            {
                return this.kind;
            }
            set
            {
                this.kind = value;
            }
        }

        public int Sync
        {
            get
            {
                return this.sync;
            }

            set
            {
                this.sync = value;
            }
        }

        public bool CanAdd
        {
            get
            {
                return this.canAdd;
            }

            set
            {
                this.canAdd = value;
            }
        }
        #endregion
    }
}
