/*
 * Holds a device's contact accounts as a plain list and reports sync capabilities and state for
 * it. Load reads nothing: it marks the list loaded, bumps a version counter that callers can
 * compare, and hands back a finished task. Creating accounts through either Add overload is
 * refused, so entries come in through the inherited List methods instead.
 */
using System.Collections;
using System.Collections.Generic;
using MobileDevice;

namespace ZALRELIN.Device.iTunesBackupDevice
{
  internal class ContactAccountList : List<IContactAccount>, IContactAccountList, ICollection<IContactAccount>, IEnumerable<IContactAccount>, IEnumerable, IMobileReadSync
  {
    private iTunesBackupDevice device;
    private SyncState syncState;
    /// <summary>
    /// Raised by one on each Load, so a changed value tells a caller that a load has happened since
    /// it last looked.
    /// </summary>
    private int syncVersion;

    internal ContactAccountList(iTunesBackupDevice device)
    {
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
        return this.syncState;
      }
    }

    public int SyncVersion
    {
      get
      {
        return this.syncVersion;
      }
    }

    public MobileSyncSupports SyncSupports
    {
      get
      {
        return MobileSyncSupports.AddOrUpdate;
      }
    }

    public IAsyncTask Load(SyncCompletedHandler callback, object userState)
    {
      // State and version change before the task is built, so both already read as loaded once the
      // task exists.
      this.syncState = SyncState.LoadCompleted;
      ++this.syncVersion;
      return new DummyAsyncTask(true, callback, userState);
    }

    public IContactAccount Add()
    {
      throw new System.NotSupportedException();
    }

    public IContactAccount Add(string name)
    {
      throw new System.NotSupportedException();
    }

    public IContactAccount Find(string accountName)
    {
      foreach (IContactAccount contactAccount in this)
      {
        // Case-insensitive match under the current culture; the first matching account wins, and
        // null is returned when none match.
        if (string.Compare(contactAccount.Name, accountName, true) == 0)
          return contactAccount;
      }
      return (IContactAccount) null;
    }

    /// <summary>
    /// Lets other code in the assembly set the state that SyncState reports.
    /// </summary>
    internal void SetSyncState(SyncState state)
    {
      this.syncState = state;
    }

    IContactAccount IContactAccountList.this[int index]
    {
      get
      {
        return base[index];
      }
    }

    /// <summary>
    /// Forwards to List.RemoveAt, which throws ArgumentOutOfRangeException for an index outside
    /// 0..Count-1.
    /// </summary>
    void IContactAccountList.RemoveAt(int index)
    {
      this.RemoveAt(index);
    }
  }
}
