/*
 * Wraps a ContactGroupRecord so that the name, note, id and account fields read and write straight
 * through to the record. Members is not stored: each read rescans every contact of the owning
 * ContactManager and collects those that carry this group's id. MemberCount is a separate field
 * kept only here, so it is neither derived from Members nor kept in the record.
 */
using System.Collections.Generic;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
	internal class ContactGroup : DeviceObject<ContactGroupRecord>, IContactGroup, IMobileItemSync
	{
        private ContactManager owner;
        private int memberCount;

        public ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        public ContactGroup(ContactManager owner, ContactGroupRecord record): this(owner)
        {
            this.Record = record;
        }

        #region IContactGroup
        public string Name
        {
            get { return Record.Name; }
            set { Record.Name = value; }
        }

        public string Note
        {
            get { return Record.Note; }
            set { Record.Note = value; }
        }

        public int MemberCount
        {
            get { return memberCount; }
            set { memberCount = value; }
        }

        /// <summary>
        /// Reads Id once, then adds each contact at most once, leaving the inner loop at the first
        /// group property with that id. The result follows the order of owner.Contacts and is an
        /// empty array when no contact matches. Elements are cast to Contact, so any other IContact
        /// implementation in the list throws InvalidCastException.
        /// </summary>
        public IContact[] Members
        {
            get
            {
                int groupId = Id;
                List<IContact> contactList = new List<IContact>();
                foreach (Contact contact in (IEnumerable<IContact>)owner.Contacts)
                {
                    foreach (IContactGroupProperty group in contact.Groups)
                    {
                        if (group.GroupId == groupId)
                        {
                            contactList.Add(contact);
                            break;
                        }
                    }
                }
                return contactList.ToArray();
            }
        }



        public int Id
        {
            get { return Record.Id; }
            set { Record.Id = value; }
        }

        public string AccountName
        {
            get { return Record.AccountName; }
            set { Record.AccountName = value; }
        }

        public string AccountType
        {
            get { return Record.AccountType; }
            set { Record.AccountType = value; }
        }
        #endregion


        #region IMobileItemSync
        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            return this.Save(completed, userState);
        }
        #endregion

    }
}
