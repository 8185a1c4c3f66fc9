/*
 * Presents one contact group on top of a ContactGroupRecord, forwarding its name, note, id and
 * account fields straight to that record. It works out the group's members by scanning the owning
 * manager's contacts. MemberCount is a separately stored number that nothing here keeps in step
 * with Members.
 */
using System.Collections.Generic;
using System.Linq;
using ZALRELIN.Device.WinPhone.Serialization;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// Contacts的组对像
    /// </summary>
    class ContactGroup
        : DeviceObject<ContactGroupRecord>,
          IContactGroup, IMobileItemSync
    {
        private ContactManager owner;
        private int memberCount;

        #region 构造

        /// <summary>
        /// Record is not assigned here, so the record-backed properties depend on it being set
        /// before they are used.
        /// </summary>
        public ContactGroup(ContactManager owner)
        {
            this.owner = owner;
        }

        public ContactGroup(ContactManager owner, ContactGroupRecord record)
            : this(owner)
        {
            Record = record;
        }

        #endregion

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

        public IContact[] Members
        {
            get
            {
                // Each contact is added at most once: the inner loop stops at the first group
                // reference with this Id. A contact listing groups 3 and 5 appears a single time
                // in group 5's result, in contact-list order.
                int groupId = Id;
                List<IContact> contacts = new List<IContact>();

                foreach (Contact contact in owner.Contacts)
                {
                    foreach (IContactGroupProperty item in contact.Groups)
                    {
                        if (item.GroupId == groupId)
                        {
                            contacts.Add(contact);
                            break;
                        }
                    }
                }

                return contacts.ToArray();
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

        IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
        {
            // Forwards to the inherited Save with the same callback and state.
            return Save(completed, userState);
        }
    }
}
