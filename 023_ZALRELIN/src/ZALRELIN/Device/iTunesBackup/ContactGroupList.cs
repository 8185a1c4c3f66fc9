/*
 * Contact groups held by a ContactManager. Load and the Save overloads return null instead of a
 * task. The SyncState comes from SetSyncState, which ContactList calls after its own load, or from
 * the OnLoad handler. Groups are created through Add, which binds them to the owning manager, and
 * are looked up either by name, ignoring case, or by id.
 */
using System.Collections;
using System.Collections.Generic;

using ZALRELIN.Utils;

using ZALRELIN.Device.Base;

namespace ZALRELIN.Device.iTunesBackup
{
    internal class ContactGroupList : DataItemList<ContactGroup, IContactGroup>, IContactGroupList
    {
        private ContactManager owner;
        private iTunesBackupDevice device;

        private SyncState syncState;

        internal ContactGroupList(ContactManager owner)
        {
            this.owner = owner;
            // The device is read from the owner, so owner.Device must already be set when this
            // list is built.
            this.device = owner.Device;
        }

        #region IDataMobileListSync >
        public IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        private void OnLoad(object sender, SyncCompletedEventArgs e)
        {
            // Any result other than success maps to Error.
            if (e.Result == SyncResult.Successed)
                syncState = SyncState.Synced;
            else
                syncState = SyncState.Error;
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, object userState)
        {
            // Forwards with no per-item callback.
            return Save(allCompleted, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        public AsyncTask GetSaveTask(SyncCompletedHandler allCompleted,
            SyncItemCompletedHandler itemCompleted, object userState)
        {
            return null;
        }

        #endregion

        #region IContactGroupList >
        public IContactGroup Add()
        {
            // The new group is bound to the owning manager and appended; Add(name) builds on this
            // overload.
            ContactGroup group = new ContactGroup(owner);
            base.Add(group);
            return group;
        }

        public IContactGroup Add(string name)
        {
            IContactGroup group = Add();
            // The name is set after the group is already in the list.
            group.Name = name;
            return group;
        }

        IContactGroup IContactGroupList.Find(string name)
        {
            return Find(name);
        }

        public ContactGroup Find(string name)
        {
            foreach (ContactGroup item in this)
            {
                // The comparison ignores case under the current culture. The first match is
                // returned, or null if there is none.
                if (string.Compare(item.Name, name, true) == 0)
                    return item;
            }

            return null;
        }

        IContactGroup IContactGroupList.Find(int id)
        {
            return Find(id);
        }

        public ContactGroup Find(int id)
        {
            foreach (ContactGroup item in this)
            {
                // Returns the first group with a matching id, or null.
                if (item.Id == id)
                    return item;
            }

            return null;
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
		get { return MobileSyncMethods.Cover | MobileSyncMethods.ClearAll; }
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
		// ContactList.OnLoad calls this, so groups report the same state as contacts.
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

        #region IList<IContactGroup> 成员

        void IContactGroupList.RemoveAt(int index)
        {
            RemoveAt(index);
        }

        IContactGroup IContactGroupList.this[int index]
        {
            get { return this[index]; }
        }

        #endregion

        /// <summary>
        /// Exposes the base list's counter, which ContactManager adds into its total.
        /// </summary>
        int IMobileReadSync.SyncVersion
        {
            get { return base.SyncVersion; }
        }
    }
}
