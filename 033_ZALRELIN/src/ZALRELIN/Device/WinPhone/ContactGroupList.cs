/*
 * Keeps the in-memory list of contact groups, gives each new group the next number from a counter,
 * and finds groups by id or by name. The load and save hooks read and write nothing and report
 * success.
 */
using ZALRELIN.Device.WinPhone.Serialization;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.WinPhone
{
    /// <summary>
    /// Contact的组列表
    /// </summary>
    class ContactGroupList
        : ReadWriteSyncItemList<ContactGroup, IContactGroup>,
          IContactGroupList
    {
        private ContactManager owner;
        private int maxId;
        public ContactGroupList(ContactManager owner)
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

        public IContactGroup Add()
        {
            ContactGroup contact = new ContactGroup(owner);
            // maxId starts at 0 and nothing here raises it otherwise, so the first group gets Id 1
            // and the next gets 2. Removing a group does not lower the counter, so its id is not
            // handed out again.
            contact.Id = maxId = maxId + 1;
            Add(contact);
            return contact;
        }

        public IContactGroup Add(string name)
        {
            IContactGroup contact = Add();

            contact.Name = name;

            return contact;
        }

        public IContactGroup Find(int id)
        {
            foreach (IContactGroup item in this)
                if (item.Id == id)
                    return item;
            return null;
        }

        public IContactGroup Find(string name)
        {
            // Exact, case-sensitive comparison, unlike the case-insensitive account lookup; the
            // first match wins and null means none.
            foreach (IContactGroup item in this)
                if (item.Name == name)
                    return item;
            return null;
        }

        #region IContactGroupList Members


        void IContactGroupList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IContactGroup IContactGroupList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion
    }
}
