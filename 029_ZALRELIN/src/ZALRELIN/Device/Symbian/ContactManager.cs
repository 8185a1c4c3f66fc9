using System;
using System.Collections.Generic;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Symbian
{
    /// <summary>
    /// The phone's contacts, read and written through the content access of the PC Suite
    /// (ContactSDK). The phone gives no contact groups, accounts or labels, so those lists stay
    /// empty.
    /// </summary>
    internal class ContactManager : IContactManager
    {
        private SymbianDevice device;
        private ContactList contacts;
        private ContactGroupList groups = new ContactGroupList();
        private ContactAccountList accounts = new ContactAccountList();
        private ContactPropertyLabelList labels = new ContactPropertyLabelList();
        private ContactSDK sdk;
        private SyncState syncState = SyncState.Empty;
        private int syncVersion;

        public ContactManager(SymbianDevice device)
        {
            this.device = device;
            contacts = new ContactList(this);
        }

        public SymbianDevice Device
        {
            get { return device; }
        }

        /// <summary>
        /// The content session is opened on first use and kept for the saves that follow.
        /// </summary>
        internal ContactSDK SDK
        {
            get
            {
                if (sdk == null)
                {
                    sdk = new ContactSDK(this);
                }
                return sdk;
            }
        }

        /// <summary>
        /// A contact was added and a UID came back for it, so the list no longer matches the
        /// phone until it is loaded again.
        /// </summary>
        internal void NeedReload()
        {
            syncState = SyncState.Invalid;
        }

        #region IContactManager Members

        public IContactList Contacts
        {
            get { return contacts; }
        }

        public IContactGroupList Groups
        {
            get { return groups; }
        }

        public IContactAccountList Accounts
        {
            get { return accounts; }
        }

        public IContactPropertyLabelList Labels
        {
            get { return labels; }
        }

        /// <summary>
        /// What Contact writes back: new contacts, the picture, the first nickname and the notes.
        /// </summary>
        public ContactCapacitabilities Capacitabibities
        {
            get { return ContactCapacitabilities.Add | ContactCapacitabilities.Photos | ContactCapacitabilities.NickName | ContactCapacitabilities.Notes; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public int SyncVersion
        {
            get { return syncVersion; }
        }

        /// <summary>
        /// The contacts are read and, through Contact's save, written.
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.SyncLoad | MobileSyncSupports.SyncSave; }
        }

        /// <summary>
        /// Deletes from the phone every contact the loaded list holds, then empties the list.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback = null, object userState = null)
        {
            AsyncTask task = new AsyncTask(OnClearAll, null, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Reads every contact of the phone again, replacing the list.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            syncState = SyncState.Loading;
            AsyncTask task = new AsyncTask(OnLoad, null, callback, userState);
            task.Start();
            return task;
        }

        #endregion

        private bool OnLoad(AsyncTask task, object userState)
        {
            try
            {
                SDK.ProgressChanged = task.OnProgress;
                List<Contact> items = SDK.LoadItems(0, 100);
                contacts.ListClear();
                foreach (Contact item in items)
                {
                    contacts.ListAdd(item);
                    item.AcceptChanges();
                }
                syncState = SyncState.Loaded;
                syncVersion++;
            }
            catch
            {
                syncState = SyncState.LoadFailed;
            }
            return syncState == SyncState.Loaded;
        }

        private bool OnClearAll(AsyncTask task, object userState)
        {
            bool result = true;
            foreach (Contact contact in contacts.ToArray())
            {
                result &= SDK.DeleteItem(contact);
            }
            // As a saved contact does, the deletes are committed unless a transaction holds them.
            if (!SDK.InTrasaction)
            {
                SDK.CommitTransaction();
            }
            contacts.ListClear();
            syncVersion++;
            return result;
        }
    }

    internal class ContactList : DataItemList<Contact, IContact>, IContactList, IMobileSync
    {
        private ContactManager owner;

        public ContactList(ContactManager owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Each contact is saved by itself (Contact.Save); the list is loaded by its manager.
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Item; }
        }

        public SyncState SyncState
        {
            get { return owner.SyncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return owner.SyncSupports; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed = null, object userState = null)
        {
            return owner.Load(completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed = null, object userState = null)
        {
            return null;
        }

        /// <summary>
        /// A new contact, not yet on the phone: its save adds it.
        /// </summary>
        public IContact Add()
        {
            Contact item = new Contact(owner);
            base.Add(item);
            return item;
        }

        public IContact Add(string givenName, string middleName, string familyName)
        {
            IContact item = Add();
            item.GivenName = givenName;
            item.MiddleName = middleName;
            item.FamilyName = familyName;
            return item;
        }

        public IContact Find(int id)
        {
            foreach (Contact item in this)
            {
                if (item.Id == id)
                {
                    return item;
                }
            }
            return null;
        }

        /// <summary>
        /// The first contact with a number that Utilities.MobileNumberEquals matches, or null.
        /// </summary>
        public IContact FindByNumber(string number)
        {
            foreach (Contact item in this)
            {
                foreach (IContactNormalProperty prop in item.PhoneNumbers)
                {
                    if (!string.IsNullOrEmpty(prop.Value) && Utilities.MobileNumberEquals(prop.Value, number))
                    {
                        return item;
                    }
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Contact groups: the phone's content access has none, so the list stays empty.
    /// </summary>
    internal class ContactGroupList : List<IContactGroup>, IContactGroupList
    {
        public IContactGroup Find(string name)
        {
            return Find(group => group.Name == name);
        }

        public IContactGroup Find(int id)
        {
            return Find(group => group.Id == id);
        }

        public IContactGroup Add()
        {
            throw new NotSupportedException();
        }

        public IContactGroup Add(string name)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Contact accounts: the phone has none, so the list stays empty.
    /// </summary>
    internal class ContactAccountList : List<IContactAccount>, IContactAccountList
    {
        public IContactAccount Add()
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Custom labels: the phone's fields carry fixed labels only, so the list stays empty.
    /// </summary>
    internal class ContactPropertyLabelList : List<IContactPropertyLabel>, IContactPropertyLabelList
    {
        public IContactPropertyLabel Add(int id, string labelName, string dispName, PropertyLabelType labelType, PropertyLabelKind kind)
        {
            throw new NotSupportedException();
        }

        public IContactPropertyLabel[] GetLabels(PropertyLabelType type)
        {
            return FindAll(label => label.LabelType == type).ToArray();
        }

        public IContactPropertyLabel Find(int id, PropertyLabelType type)
        {
            return Find(label => label.Id == id && label.LabelType == type);
        }

        public IContactPropertyLabel Find(string idName, PropertyLabelType type)
        {
            return Find(label => label.LabelName == idName && label.LabelType == type);
        }
    }
}
