/*
 * Keeps the list of contacts, fills it from the device's cloud store when a token is present, and
 * numbers new contacts after the highest loaded id. Loading clears the list, builds a Contact for
 * each record, calls AcceptChanges on each and then sets the list's own sync state to unchanged.
 * Lookups by id and by phone number walk the list in order. The list reports that it cannot sync
 * additions.
 */
using System;
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Common;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// Contact列表
    /// </summary>
    class ContactList
        : ReadWriteSyncItemList<Contact, IContact>,
          IContactList
    {
        private const string ContactListName = "Contacts.list";

        private ContactManager owner;
        private int maxId;

        public ContactList(ContactManager owner)
        {
            this.owner = owner;
        }

        protected override bool OnLoad(AsyncTask task, object userState)
        {
            // Cleared first so a reload never mixes old and new items. With no token or a null
            // result the list ends empty, yet the load still succeeds.
            base.ListClear();
            try
            {
                if (!string.IsNullOrEmpty(owner.Device.Token))
                {
                    ContactRecord[] contactRecords = owner.Device.CloudServeManager.LoadContent<ContactRecord>();
                    if (contactRecords != null)
                    {
                        foreach (ContactRecord record in contactRecords)
                        {
                            Contact item = new Contact(this.owner, record);
                            base.ListAdd(item);
                            // maxId is not reset on reload, so it only grows. Records with ids 3,
                            // 7 and 5 leave it at 7 or more, and the next Add gets 8.
                            maxId = Math.Max(maxId, item.Id);
                            item.AcceptChanges();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any load error is logged, the list is emptied and the load reports failure.
                System.Console.WriteLine("CloudServeManager.loadContent Error:" + ex);
                base.ListClear();
                return false;
            }
            this.syncState = SyncState.Unchanged;
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        public Contact Add()
        {
            Contact contact = new Contact(owner);
            // Ids come from a counter that is raised to the highest id of the loaded records.
            contact.Id = maxId = maxId + 1;
            Add(contact);
            return contact;
        }

        IContact IContactList.Add()
        {
            return Add();
        }

        public IContact Add(string givenName, string middleName, string familyName)
        {
            Contact contact = Add();
            contact.GivenName = givenName;
            contact.MiddleName = middleName;
            contact.FamilyName = familyName;

            return contact;
        }

        public IContact Find(int id)
        {
            foreach (IContact item in this)
                if (item.Id == id)
                    return item;

            return null;
        }

        public IContact FindByNumber(string number)
        {
            // Returns the first contact owning any number that PhoneNumberUtils.compare matches
            // against the argument, or null when none does.
            foreach (Contact item in this)
                foreach (IContactNormalProperty num in item.PhoneNumbers)
                    if (PhoneNumberUtils.compare(num.Value, number, false))
                        return item;

            return null;
        }

        public override MobileSyncSupports SyncSupports
        {
            // Clears only the Add flag from the base set: if the base reports Add and Delete, this
            // reports Delete alone.
            get { return base.SyncSupports & ~MobileSyncSupports.Add; }
        }

        #region IContactList Members


        void IContactList.RemoveAt(int index)
        {
           RemoveAt(index);
        }

        IContact IContactList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion

    }
}
