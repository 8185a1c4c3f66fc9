/*
 * Wraps a GroupRecord as a contact group, reading and writing its id, name, note, account fields
 * and member id list through the record, while member count and account id live only in this
 * object. The owning ContactManager is kept so that Members can turn the stored member id strings
 * into contact objects by looking each one up in the manager's contact collection. Clone builds a
 * new group on the same owner and copies selected values across.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.iTunesBackupDevice.Common;

namespace ZALRELIN.Device.iTunesBackupDevice
{
    class ContactGroup : DataItem<GroupRecord>, IContactGroup
    {
        #region fields
        /// <summary>
        /// Set by every constructor; Members dereferences it on each lookup, so a group built with
        /// a null owner fails on its first member lookup.
        /// </summary>
        private ContactManager owner;
        #endregion

        internal ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        internal ContactGroup(ContactManager owner, string name)
        {
            this.owner = owner;
            this.Record.name = name;
        }

        internal ContactGroup(ContactManager owner, GroupRecord record)
        {
            this.owner = owner;
            this.Record = record;
        }

        #region IContactGroup
        public System.Collections.Generic.List<string> MemberIds
        { 
            get 
            {
                // Returns the record's own list, so adding or removing ids through this property
                // changes the group's stored membership.
                return this.Record.members;
            }
        }


        public IContact[] Members
        {
            get 
            {
                int groudId = this.Id;
                List<IContact> list = new List<IContact>();
                foreach (string itr in this.MemberIds)
                {
                    // Each id string must be a decimal integer; Int32.Parse throws FormatException
                    // for any other text, so one bad entry makes the whole property throw.
                    // Example: members "4" and "17" produce Find(4) and then Find(17), in list
                    // order.
                    int memberId = Int32.Parse(itr);
                    // Whatever Find returns is added as is, so the array always has exactly one
                    // slot per stored id.
                    list.Add(this.owner.Contacts.Find(memberId));
                }
                return list.ToArray();
            }
        }
        #endregion

        #region IIntIdKeyDataItem
        public int Id
        {
            get
            {
                return this.Record.id;
            }
            set
            {
                this.Record.id = value;
            }
        }
        #endregion


        #region IDataItem
        internal string Key
        {
            get
            {
                // The key comes from the record's KeyModify value, not from Id.
                return this.Record.KeyModify;
            }
        }
        #endregion

        #region IItem
        public string Name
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

        public string Note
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

        #region IAccount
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
        #endregion

        /// <summary>
        /// Member count and account id are kept outside the record, so a group built from a
        /// GroupRecord starts with both at 0.
        /// </summary>
        private int memberCount;
        public int MemberCount
        {
            get
            {
                return memberCount;
            }
            set
            {
                memberCount = value;
            }
        }

        private int accountId;
        public int AccountId
        {
            get
            {
                return accountId;
            }
            set
            {
                accountId = value;
            }
        }

        #region ICloneable

        public object Clone()
        {
            // Starts from the name constructor and then copies id, member count, account name and
            // account type; Note, AccountId and the member id list are not copied from this group.
            ContactGroup item = new ContactGroup(this.owner, this.Name);
            item.Id = this.Id;
            item.MemberCount = this.memberCount;
            item.AccountName = this.AccountName;
            item.AccountType = this.AccountType;
            return item;
        }

        #endregion

        #region IMobileItemSync

        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            return null;
        }

        #endregion
    }
}
