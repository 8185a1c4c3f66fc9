/*
 * Keeps a device's contact groups in a DataItemList and exposes them through the contact group
 * interfaces. New groups are bound to the owning ContactManager and enter the list at once.
 * Lookups go by name without regard to case, or by numeric Id, and return the first match. The
 * sync members report Load and Save plus add, update and remove, and the version number comes from
 * the base list. OnLoadStart shares lastDownLoadTime on the owner with ContactList, so the two
 * throttle against each other.
 */
using System.Collections;
using System.Collections.Generic;
using MobileDevice;

namespace ZALRELIN.Device.iTunesBackupDevice
{
  internal class ContactGroupList : 
    DataItemList<ContactGroup, IContactGroup> ,
    IContactGroupList, ICollection<IContactGroup>, IEnumerable<IContactGroup>, IEnumerable, IMobileListSync, IMobileSync, IMobileReadSync, IMobileWriteSync
  {
    /// <summary>
    /// Every new group is built with this ContactManager, and its Device becomes this list's
    /// device.
    /// </summary>
    private ContactManager owner;
    private iTunesBackupDevice device;
    private SyncState syncState;

    internal ContactGroupList(ContactManager owner)
    {
      this.owner = owner;
      this.device = owner.Device;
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
        return this.syncState;
      }
    }

    public MobileSyncSupports SyncSupports
    {
      get
      {
        return MobileSyncSupports.AddOrUpdate | MobileSyncSupports.Remove;
      }
    }

    public IAsyncTask Load(SyncCompletedHandler callback, object userState)
    {
      return null;
    }

    private void OnLoadStart(object sender, System.ComponentModel.CancelEventArgs args)
    {
      // Allowed only when more than 500 ms of TickCount have passed since the owner's last
      // recorded start. With a stored 10000, a start at 10400 gives 400, so it is cancelled and
      // the stamp stays; a start at 10600 gives 600, so it is allowed and the stamp moves to
      // 10600.
      bool allow = System.Environment.TickCount - this.owner.lastDownLoadTime > 500;
      if (allow)
        this.owner.lastDownLoadTime = System.Environment.TickCount;
      args.Cancel = !allow;
    }

    public IContactGroup Add()
    {
      ContactGroup contactGroup = new ContactGroup(this.owner);
      // The group is added before the caller fills it in, so an empty group is already visible in
      // the list.
      base.Add(contactGroup);
      return (IContactGroup) contactGroup;
    }

    public IContactGroup Add(string name)
    {
      IContactGroup contactGroup = this.Add();
      // Name is set only after the group is in the list.
      contactGroup.Name = name;
      return contactGroup;
    }

    IContactGroup IContactGroupList.Find(string name)
    {
      return (IContactGroup) this.Find(name);
    }

    public ContactGroup Find(string name)
    {
      foreach (ContactGroup contactGroup in (IEnumerable<IContactGroup>) this)
      {
        // Case-insensitive comparison under the current culture; returns null when no group has
        // the name.
        if (string.Compare(contactGroup.Name, name, true) == 0)
          return contactGroup;
      }
      return (ContactGroup) null;
    }

    IContactGroup IContactGroupList.Find(int id)
    {
      return (IContactGroup) this.Find(id);
    }

    public ContactGroup Find(int id)
    {
      foreach (ContactGroup contactGroup in (IEnumerable<IContactGroup>) this)
      {
        // The first group with a matching Id is returned; null if none.
        if (contactGroup.Id == id)
          return contactGroup;
      }
      return (ContactGroup) null;
    }

    public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
    {
      // Forwards with no per-item handler.
      return this.Save(allCompleted, (SyncItemCompletedHandler) null, userState);
    }

    public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
    {
      return null;
    }

    internal void SetSyncState(SyncState state)
    {
      this.syncState = state;
    }

    IContactGroup IContactGroupList.this[int index]
    {
      get
      {
        return base[index];
      }
    }

    void IContactGroupList.RemoveAt(int index)
    {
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
