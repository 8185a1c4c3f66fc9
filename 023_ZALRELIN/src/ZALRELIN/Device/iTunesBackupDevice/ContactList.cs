/*
 * Keeps a device's contacts in a DataItemList and handles lookup and creation through the contact
 * list interfaces. Contacts are found by Id, by phone number through PhoneNumberUtils.compare, or
 * by email compared without regard to case; the first hit wins. New contacts take an Id from a
 * static seed shared by every list, are filed under the local phone account, and are in the list
 * before the caller sets names. The sync version comes from the base list. OnLoadStart throttles
 * starts with the same owner field as the group list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using MobileDevice;
using ZALRELIN.Common;
using ZALRELIN.Device.iTunesBackupDevice.Utility;
using DORLAVIO.Localization;

namespace ZALRELIN.Device.iTunesBackupDevice
{
  internal class ContactList : 
    DataItemList<Contact, IContact> ,
    IContactList, ICollection<IContact>, IEnumerable<IContact>, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync
  {
    private ContactManager owner;
    private iTunesBackupDevice device;
    private SyncState syncState;
    /// <summary>
    /// Last Id handed out. It is static, so every ContactList in the process draws from one chain
    /// that starts from seed 0.
    /// </summary>
    private static int rainid;

    internal ContactList(ContactManager owner, iTunesBackupDevice device)
    {
      this.owner = owner;
      this.device = device;
    }

    public MobileSyncMethods SupportSyncMethods
    {
      get
      {
        return MobileSyncMethods.Load | MobileSyncMethods.Save;
      }
    }

    public SyncState SyncState
    {
      get
      {
        return syncState;
      }
    }

    public MobileSyncSupports SyncSupports
    {
      get
      {
        return MobileSyncSupports.AddOrUpdate | MobileSyncSupports.Remove;
      }
    }

    private void LoadTaskComplete(object sender, EventArgs e)
    {
    }

    private void OnLoadStart(object sender, CancelEventArgs args)
    {
      // This uses the same 500 ms rule and the same owner field as the group list, so a start here
      // within 500 ms of a group list start is cancelled too.
      bool allow = Environment.TickCount - owner.lastDownLoadTime > 500;
      if (allow)
        owner.lastDownLoadTime = Environment.TickCount;
      args.Cancel = !allow;
    }

    public IAsyncTask Load(SyncCompletedHandler completed, object userState)
    {
      return null;
    }

    public IAsyncTask Save(SyncCompletedHandler callback, object userState)
    {
      return this.Save(callback, (SyncItemCompletedHandler) null, userState);
    }

    public IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCallback, object userState)
    {
      return null;
    }

    public IContact FindByNumber(string number)
    {
      foreach (Contact contact in (IEnumerable<IContact>) this)
      {
        foreach (IContactNormalProperty contactNormalProperty in contact.PhoneNumbers)
        {
          // The false flag is passed through to PhoneNumberUtils.compare; the first contact with
          // any matching number is returned.
          if (PhoneNumberUtils.compare(contactNormalProperty.Value, number, false))
            return contact;
        }
      }
      return (IContact) null;
    }

    public IContact FindByNumberOrEmail(string number)
    {
      foreach (Contact contact in (IEnumerable<IContact>) this)
      {
        // The input is tested as email or phone number once per contact, and that test decides
        // which property collection is searched.
        if (IOSUtils.IsEmail(number))
        {
          foreach (IContactNormalProperty contactNormalProperty in contact.Emails)
          {
            // Email addresses match regardless of case under the invariant culture.
            if (string.Equals(contactNormalProperty.Value, number, StringComparison.InvariantCultureIgnoreCase))
              return contact;
          }
        }
        else
        {
          foreach (IContactNormalProperty contactNormalProperty in contact.PhoneNumbers)
          {
            if (PhoneNumberUtils.compare(contactNormalProperty.Value, number, false))
              return contact;
          }
        }
      }
      return (IContact) null;
    }

    IContact IContactList.Find(int id)
    {
      return this.Find(id);
    }

    public Contact Find(int id)
    {
      foreach (Contact contact in (IEnumerable<IContact>) this)
      {
        // The first contact whose Id matches is returned; null if none.
        if (contact.Id == id)
          return contact;
      }
      return (Contact) null;
    }

    public IContact Add()
    {
      Contact contact = new Contact(owner);
      // A fresh Random is seeded with the previous Id and only its first value is kept. The Ids
      // therefore follow a fixed chain: the same seed always gives the same next Id.
      Random random = new Random(ContactList.rainid);
      ContactList.rainid = random.Next();
      contact.Id = ContactList.rainid;
      // New contacts default to the Local account with AccountId 0, and the type label comes from
      // ML.GetText under the INF_PhoneAccount key.
      contact.AccountName = "Local";
      contact.AccountId = 0;
      contact.AccountType = ML.GetText("INF_PhoneAccount", "iDevice");
      // The contact is added before any names are set, so the three-name Add fills in a contact
      // already in the list.
      this.Add(contact);
      return (IContact) contact;
    }

    public IContact Add(string givenName, string middleName, string familyName)
    {
      IContact contact = this.Add();
      contact.GivenName = givenName;
      contact.MiddleName = middleName;
      contact.FamilyName = familyName;
      return contact;
    }

    internal void SetSyncState(SyncState state)
    {
      this.syncState = state;
    }

    IContact IContactList.this[int index]
    {
      get
      {
        return base[index];
      }
    }

    void IContactList.RemoveAt(int index)
    {
      // Removes through the base list, bypassing any RemoveAt declared here.
      base.RemoveAt(index);
    }

    /// <summary>
    /// Reads the version kept by DataItemList rather than a field of its own.
    /// </summary>
    int IMobileReadSync.SyncVersion
    {
      get
      {
        return base.SyncVersion;
      }
    }
  }
}
