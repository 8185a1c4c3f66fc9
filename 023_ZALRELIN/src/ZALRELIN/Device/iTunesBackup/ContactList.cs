/*
 * Contact list for a backup device, with lookups by id, by phone number or by email. Phone matches
 * go through PhoneNumberUtils.compare and email matches ignore case. Both scans run from the last
 * contact to the first, so a later contact wins when several match. Add gives each new contact a
 * random id. Load and Save return null; the sync state is set from outside through SetSyncState,
 * or by OnLoad, which also copies it to the manager's group list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Utils;
using WUL.Localization;
using ZALRELIN.Device.IOS;

using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class ContactList : DataItemList<Contact, IContact>, IContactList
    {
        private ContactManager owner;
        private iTunesBackupDevice device;
        /// <summary>
        /// Starts as NotLoad until a load result or SetSyncState changes it.
        /// </summary>
        internal SyncState syncState = SyncState.NotLoad;

        internal ContactList(ContactManager owner, iTunesBackupDevice device)
        {
            this.owner = owner;
            this.device = device;
        }

        #region IMobileListSync >
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        private void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            if (e.Result == SyncResult.Successed)
                syncState = SyncState.Synced;
            else
                syncState = SyncState.Error;

            // Keeps the group list's state in step with the contacts' state.
            owner.Groups.SetSyncState(syncState);
        }

        public IAsyncTask Save(SyncCompletedHandler callback, object userState)
        {
            // Forwards with no per-item callback.
            return Save(callback, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed,
            SyncItemCompletedHandler itemCallback, object userState)
        {
            return null;
        }

        #endregion

        public IContact FindByNumber(string number)
        {
            // Walks from the end, so the most recently added matching contact is returned; the
            // result is null if no number matches.
            for (int i = Count - 1; i >= 0; i--)
            {
                Contact item = this[i] as Contact;
                foreach (IContactNormalProperty iproperty in item.PhoneNumbers)
                {
                    if (ZALRELIN.Common.PhoneNumberUtils.compare(iproperty.Value, number, false))
                    {
                        return item;
                    }
                }
            }

            return null;
        }

        public IContact FindByNumberOrEmail(string number)
        {
            if (IOSUtils.IsEmail(number))
            {
                for (int i = Count - 1; i >= 0; i--)
                {
                    Contact item = this[i] as Contact;
                    foreach (IContactNormalProperty iproperty in item.Emails)
                    {
                        if (String.Equals(iproperty.Value, number, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return item;
                        }
                    }
                }
            }
            else
            {
                // Input that is not an email behaves exactly like FindByNumber.
                for (int i = Count - 1; i >= 0; i--)
                {
                    Contact item = this[i] as Contact;
                    foreach (IContactNormalProperty iproperty in item.PhoneNumbers)
                    {
                        if (ZALRELIN.Common.PhoneNumberUtils.compare(iproperty.Value, number, false))
                        {
                            return item;
                        }
                    }
                }
            }
            return null;
        }

        #region IContactList >

        IContact IContactList.Find(int id)
        {
            return Find(id);
        }

        public new Contact Find(int id)
        {
            // Returns the first contact with a matching Id, or null.
            foreach (Contact item in this)
            {
                if (item.Id == id)
                    return item;
            }

            return null;
        }

        /// <summary>
        /// Static, so all lists share it; it holds the last id generated by any Add.
        /// </summary>
        private static int rainid = 0;
        public new IContact Add()
        {
            Contact contact = new Contact(owner);
            // The Random is seeded from a GUID hash, so contacts added in quick succession get
            // independent ids.
            Random ra = new Random(Guid.NewGuid().GetHashCode());
            rainid = ra.Next();
            contact.Id = rainid;

            base.Add(contact);
            return contact;
        }

        public IContact Add(string givenName, string middleName, string familyName)
        {
            // The name parts are set after the contact is already in the list.
            IContact contact = Add();
            contact.GivenName = givenName;
            contact.MiddleName = middleName;
            contact.FamilyName = familyName;

            return contact;
        }

        /// <summary>
        /// Manager 指针
        /// </summary>
        public ContactManager Owner
        {
            get { return this.owner; }
        }
        #endregion

        #region IDataMobileListSync >

        /// <summary>
        /// 获取此管理器支持的同步方法
        /// </summary>
        public MobileSyncMethods SupportSyncMethods
        {
            // Export is offered here in addition to Cover and ClearAll, unlike for groups and
            // accounts.
            get { return MobileSyncMethods.Cover
                       | MobileSyncMethods.ClearAll
                       | MobileSyncMethods.Export; }
        }

        #region IMobileDataSync >

        /// <summary>
        /// 状态标志
        /// </summary>
        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        internal void SetSyncState(SyncState state)
        {
            syncState = state;
        }

        /// <summary>
        /// 获取此管理器支持的同步方法
        /// </summary>
        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Reload | MobileSyncSupports.Save; }
        }
        #endregion

        #endregion

        #region IList<IContact> 成员

        void IContactList.RemoveAt(int index)
        {
            RemoveAt(index); 
        }

        IContact IContactList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion

        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }
}
