/*
 * Holds a ContactManager's groups, filled on load from ContactGroupRecords read through the
 * device's FileManager. Each new group gets an id one above maxId, the highest id seen so far.
 * Saving reports success without writing anything. Lookups scan the list in order and return the
 * first hit or null.
 */
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Serialization;

namespace ZALRELIN.Device.BlackBerry
{
	internal class ContactGroupList : ReadWriteSyncItemList<ContactGroup, IContactGroup>, IContactGroupList
	{
        private ContactManager owner;
        /// <summary>
        /// Starts at 0 and is never lowered, so the first group added to an empty list gets id 1
        /// and ids freed by removal are not handed out again.
        /// </summary>
        private int maxId;

        public ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
        }


        protected override bool OnLoad(AsyncTask task, object userState)
        {
            ContactGroupRecord[] list = this.owner.Device.FileManager.LoadContent<ContactGroupRecord>();
            foreach (ContactGroupRecord item in list)
            {
                {
                    ContactGroup g = new ContactGroup(this.owner, item);
                    base.ListAdd(g);
                    g.AcceptChanges();
                    // Example: records with ids 3 and 7 leave maxId at 7.
                    if (g.Id > this.maxId)
                        this.maxId = g.Id;
                }
            }
            return true;
        }

        protected override bool OnSave(AsyncTask task, object userState)
        {
            return true;
        }

        #region IContactGroupList
        public IContactGroup Add()
        {
            ContactGroup g = new ContactGroup(this.owner);
            // The contact load puts its groups in through Add(IContactGroup), so their ids are
            // counted here too.
            foreach (IContactGroup it in this)
            {
                if (it.Id > this.maxId)
                    this.maxId = it.Id;
            }
            // Example: existing ids 2 and 5 raise maxId to 5, so the new group gets 6 and maxId
            // stays at 6 for the next call.
            g.Id = (this.maxId += 1);
            this.Add(g);
            return g;
        }
        public IContactGroup Add(string name)
        {
            IContactGroup g = this.Add();
            g.Name = name;
            return g;
        }
        public IContactGroup Find(int id)
        {
            foreach (IContactGroup it in this)
            {
                if (it.Id == id)
                {
                    return it;
                }
            }
            return null;
        }
        /// <summary>
        /// Unlike the account lookup, name matching here is exact and case-sensitive.
        /// </summary>
        public IContactGroup Find(string name)
        {
            foreach (IContactGroup it in this)
            {
                if (it.Name == name)
                {
                    return it;
                }
            }
            return null;
        }

        void IContactGroupList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IContactGroup IContactGroupList.this[int index]
        {
            get { return base[index]; }
        }
        #endregion

    }
}
