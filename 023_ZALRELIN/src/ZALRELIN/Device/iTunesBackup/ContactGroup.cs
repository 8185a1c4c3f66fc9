/*
 * Wraps a GroupRecord as a contact group that belongs to a ContactManager. Account name and type
 * are stored in the record, while the account id is kept in a field that starts from the manager's
 * local account. Members turns the record's member id strings into contacts through the manager's
 * contact collection. MemberCount is a separate stored number that does not follow the member
 * list.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device.iTunesBackup.Common;

namespace ZALRELIN.Device.iTunesBackup
{
    class ContactGroup : DataItem<GroupRecord>, IContactGroup
    {
        /// <summary>
        /// Used by Members to look up contacts, and passed on to clones.
        /// </summary>
        private ContactManager owner;
        /// <summary>
        /// Independent of MemberIds. It changes only through MemberCount, so it can differ from the
        /// number of stored member ids.
        /// </summary>
        private int memberCount;
        private int accountId;

        /// <summary>
        /// Fills account fields from the local account when there is one. With no local account,
        /// accountId stays 0 and the record's account name and type are left as they are.
        /// </summary>
        internal ContactGroup(ContactManager owner)
        {
            this.owner = owner;
            ContactAccount localAccount = owner.Accounts.LocalAccount;
            if (localAccount != null)
            {
                this.accountId = localAccount.ID;
                this.AccountName = localAccount.Name;
                this.AccountType = localAccount.Type;
            }
        }

        /// <summary>
        /// Chains to the owner constructor, so the account values are written into the record
        /// before the name is set.
        /// </summary>
        internal ContactGroup(ContactManager owner, String name)
            : this(owner)
        {
            this.Record.name = name;
        }

        /// <summary>
        /// Assigns the loaded record first, so the local account name and type written next
        /// overwrite the record's own account values.
        /// </summary>
        internal ContactGroup(ContactManager owner, GroupRecord record)
        {
            this.owner = owner;
            this.Record = record;
            ContactAccount localAccount = owner.Accounts.LocalAccount;
            if (localAccount != null)
            {
                this.accountId = localAccount.ID;
                this.AccountName = localAccount.Name;
                this.AccountType = localAccount.Type;
            }
        }

        #region ICloneable Members
        /// <summary>
        /// Builds a new group through the name constructor, then copies Id, MemberCount and the
        /// account name and type. Note and the member id list are not copied. The clone's AccountId
        /// comes from the local account, not from this group.
        /// </summary>
        public object Clone()
        {
            ContactGroup group = new ContactGroup(this.owner, this.Name);
            group.Id = this.Id;
            group.MemberCount = this.memberCount;
            group.AccountName = this.AccountName;
            group.AccountType = this.AccountType;
            return group;
        }
        #endregion

        #region IMobileItemSync Members

        public IAsyncTask Save(SyncItemCompletedHandler completed, Object userState)
        {
            return null;
        }
        #endregion
        #region IContactGroup Members

        public ContactManager Owner
        {
            get { return this.owner; }
        }


        public string Key
        {
            get
            {
                return Record.Key;
            }
        }

        /// <summary>
        /// Returns the record's own list, so changes made through it alter the record directly. It
        /// can be null.
        /// </summary>
        public List<string> MemberIds
        {
            get
            {
                return this.Record.members;
            }
        }

        /// <summary>
        /// Returns an empty array when MemberIds is null. Otherwise it returns one entry per id, in
        /// list order.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                List<IContact> tmp = new List<IContact>();
                if (MemberIds != null)
                {
                    foreach (string s in MemberIds)
                    {
                        // Each id must parse as an int, or int.Parse throws a FormatException. For
                        // example, "12" becomes 12. Whatever Contacts.Find returns is added
                        // without a check.
                        tmp.Add(owner.Contacts.Find(int.Parse(s)));
                    }
                }
                return tmp.ToArray();
            }
        }

        public int MemberCount
        {
            get
            {
                return this.memberCount;
            }
            set
            {
                this.memberCount = value;
            }
        }

        #endregion
        #region IContactGroupProperties Members

        public int Id
        {
            get
            {
                return this.Record.Id;
            }
            set
            {
                this.Record.Id = value;
            }
        }

        public String Name
        {
            get
            {
                return this.Record.name;
            }
            set
            {
                this.Record.name = value;
            }
        }

        public String Note
        {
            get
            {
                return this.Record.note;
            }
            set
            {
                this.Record.note = value;
            }
        }

        #endregion
        #region IAccount Members

        public string AccountName
        {
            get
            {
                return this.Record.accountname;
            }
            set
            {
                this.Record.accountname = value;
            }
        }

        public string AccountType
        {
            get
            {
                return this.Record.accounttype;
            }
            set
            {
                this.Record.accounttype = value;
            }
        }

        public int AccountId
        {
            get
            {
                return this.accountId;
            }
            set
            {
                this.accountId = value;
            }
        }

        #endregion
    }
}
