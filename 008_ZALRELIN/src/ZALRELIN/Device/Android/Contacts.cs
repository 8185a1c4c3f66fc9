/*
 * Keeps a local copy of the device's contact data, split into accounts, groups and contacts, each
 * held by its own list and filled by IQ response handlers. Contacts owns the three lists and
 * builds one CommitTask that queues account, group and contact requests in that order. The contact
 * handler counts group members through an id index built from the groups held at that time. Each
 * list tracks its own sync state, while the owner's state changes when the whole task finishes.
 * Local edits to contacts and groups go back through Submit, which bundles one submit per changed
 * item into a CommitTask.
 */
namespace ZALRELIN.Device.Android
{
	using System;
	using System.IO.Compression;
	using System.Collections;
	using System.Collections.Generic;

	using ZALRELIN.Device.DeviceConnection;
	using ZALRELIN.Device.DeviceConnection.StringHelper;
	using ZALRELIN.Device.DeviceConnection.Tasks;

	using ZALRELIN.Device.Android.Connection;
	using ZALRELIN.Device.Android.Protocols;
	using ZALRELIN.Device.Android.Protocols.Packets;


	/// <summary>
	/// Represents the responses for a PIM sync with a Device for Contacts, ContactGroups, and ContactAccounts
	/// </summary>
	internal class Contacts: IContacts, ISyncable, IPimOperations, IAdroidSyncdItem
	{
		#region Variables
		Device device;
		Contacts2 contacts;
		ContactGroups groups;
		ContactAccounts accounts;
		ContactOptions options;
		/// <summary>
		/// Owner-level state: Sync sets it to Synchronizing, and only CotactListReceive and
		/// RemoveComplete set it to Synchronized or FailedSync.
		/// </summary>
		ItemListSyncState syncState;
		/// <summary>
		/// The running combined sync, which EnsureSynchronized waits on; CotactListReceive clears
		/// it when the task ends.
		/// </summary>
		Task syncTask;
		#endregion

		#region Constructor
		public Contacts(Device device)
		{
			this.device = device;

			//Create collections to represent synced data

			this.accounts = new ContactAccounts(device);
			// Groups and contacts get this owner so they can reach each other; the contact handler
			// looks up groups through owner.Groups.
			this.groups = new ContactGroups(this);
			this.contacts = new Contacts2(this, device);
			this.options = new ContactOptions();
		}
		#endregion
	

		public Task Sync(TaskOutputHandler handler, object context)
		{
			// Default of 50 contacts per page and no starting position.
			return this.Sync(50, null, handler, context);
		}

		public Task Sync(int pageItems, TaskInput input, TaskOutputHandler handler, object context)
		{
			// CotactListReceive is passed alongside the caller's handler, so the owner's state
			// follows the outcome of the combined task.
			CommitTask task = new CommitTask(device.Connection, new TaskOutputHandler(CotactListReceive), handler, context);

			// The trailing numbers 3, 9 and 100 are passed to CommitTask.Add as they stand.
			// Accounts and groups are queued before contacts so groups are present when contacts
			// are counted.
			task.Add(new IQPacket(IQPacketType.get, new IQQuery(Configuration.Config.Messaging.ApplicationMediaContactAccount)),
				new IQResponseEventHandler(accounts.ProcessContactAccounts), context, 3);
			task.Add(new IQPacket(IQPacketType.get, new IQQuery(Configuration.Config.Messaging.ApplicationMediaContactGroup)),
				new IQResponseEventHandler(groups.GroupHandler), context, 9);
			task.Add(new IQPacket(IQPacketType.get, new ContactQuery(MediaAction.sync, pageItems)),
				new IQResponseEventHandler(contacts.ProcessContacts), input, context, 100);

			// Assigned before Start so that, if CotactListReceive ran early, these lines would not
			// overwrite its cleared task and final state.
			syncState = ItemListSyncState.Synchronizing;
			syncTask = task;

			task.Start();

			return task;
		}

		/// <summary>
		/// Waits for a running sync, or syncs when the data is not in sync yet.
		/// </summary>
		public bool EnsureSynchronized()
		{
			bool result = false;
			// Local copy, because CotactListReceive may set syncTask to null while this method
			// runs.
			Task task = syncTask;
			if(syncState == ItemListSyncState.Synchronizing)
			{
				if(task != null)
				{
					// A successful wait returns true at once. A failed wait falls through to the
					// check below, which starts a fresh sync.
					result = task.Wait();
					if(result)
					{
						return result;
					}
				}
			}
			// Any state other than Synchronized starts a sync with no handler and blocks until it
			// ends.
			if(syncState != ItemListSyncState.Synchronized)
			{
				Task sync = this.Sync(null, null);
				return sync.Wait();
			}
			return result;
		}

		/// <summary>
		/// Drops all cached contact data and marks the owner and every list Unknown. The next
		/// EnsureSynchronized or Sync-mode BeginOperation then fetches everything again.
		/// </summary>
		internal void Reset()
		{
			syncState = ItemListSyncState.Unknown;
			contacts.SyncState = ItemListSyncState.Unknown;
			accounts.SyncState = ItemListSyncState.Unknown;
			groups.SyncState = ItemListSyncState.Unknown;
			accounts.Clear();
			groups.ListClear();
			contacts.ListClear();
		}

		#region internal event handlers

		private void CotactListReceive(object sender, TaskOutputEventArgs e)
		{
			// Cleared first so EnsureSynchronized stops finding a finished task to wait on.
			syncTask = null;
			if(e.Type == TaskOutputType.Complete)
			{
				syncState = ItemListSyncState.Synchronized;
			}
			else
			{
				syncState = ItemListSyncState.FailedSync;
			}
		}
		#endregion

		/// <summary>
		/// Removes all contacts and contact groups from the device.
		/// </summary>
		public Task RemoveAll(TaskOutputHandler handler, object context)
		{
			// Fetches accounts, then asks the device to remove every contact and every group. The
			// local lists are emptied only in ContactsRemoved and GroupsRemoved, when the device
			// answers with a response.
			CommitTask task = new CommitTask(Connection, new TaskOutputHandler(RemoveComplete), handler, context);

			task.Add(new IQPacket(IQPacketType.get, new IQQuery(Configuration.Config.Messaging.ApplicationMediaContactAccount)),
				new IQResponseEventHandler(accounts.ProcessContactAccounts), context);
			task.Add(new IQPacket(IQPacketType.set, new MediaIQQuery(Configuration.Config.Messaging.ApplicationMediaContact, MediaAction.remove)),
				new IQResponseEventHandler(ContactsRemoved), context);
			task.Add(new IQPacket(IQPacketType.set, new MediaIQQuery(Configuration.Config.Messaging.ApplicationMediaContactGroup, MediaAction.remove)),
				new IQResponseEventHandler(GroupsRemoved), context);

			task.Start();

			return task;
		}

		private void RemoveComplete(object sender, TaskOutputEventArgs e)
		{
			if(e.Type == TaskOutputType.Complete)
			{
				// A completed removal marks the owner Synchronized without fetching again; the
				// removal handlers have already emptied the local lists.
				syncState = ItemListSyncState.Synchronized;
			}
			else
			{
				syncState = ItemListSyncState.FailedSync;
			}
		}

		public Task BeginOperation(SyncMode mode, TaskOutputHandler handler, object context)
		{
			switch(mode)
			{
			case SyncMode.None:
				// None sends nothing and returns a task built as already completed with true.
				return new CompletedTask(true, handler, context);
			case SyncMode.Sync:
				// Sync mode skips the round trip when the owner is already Synchronized.
				if(SyncState == ItemListSyncState.Synchronized)
				{
					return new CompletedTask(true, handler, context);
				}
				return this.Sync(handler, context);
			case SyncMode.Clear:
				return this.RemoveAll(handler, context);
			default:
				// Any other mode value throws.
				throw new ArgumentOutOfRangeException(Configuration.Config.Messaging.ArgumentSyncMode);
			}
		}

		public Task EndOperation(SyncMode mode, TaskOutputHandler handler, object context)
		{
			return null;
		}

		private void ContactsRemoved(object sender, IQResponseEventArgs e)
		{
			if(e.State == IQResponseType.response)
			{
				// The device accepted the removal, so the local contacts are dropped to match.
				contacts.ListClear();
				contacts.SyncState = ItemListSyncState.Synchronized;
			}
			else
			{
				contacts.SyncState = ItemListSyncState.FailedSync;
			}
		}

		private void GroupsRemoved(object sender, IQResponseEventArgs e)
		{
			if(e.State == IQResponseType.response)
			{
				groups.ListClear();
				groups.SyncState = ItemListSyncState.Synchronized;
			}
			else
			{
				groups.SyncState = ItemListSyncState.FailedSync;
			}
		}

		public Device Device
		{
			get { return device; }
		}

		public IQConnection Connection
		{
			get { return device.Connection; }
		}

		#region ISyncdItem Members

		public ItemListSyncState SyncState
		{
			get { return syncState; }
		}

		public int SyncVersion
		{
			get 
			{
				// Sum of the three lists' counters; for example 2 + 1 + 3 gives 6, so a change in
				// any one counter changes the total.
				return accounts.SyncVersion + ((IAdroidSyncdItem)groups).SyncVersion + ((IAdroidSyncdItem)contacts).SyncVersion;
			}
		}

		public ProtocolVersion ProtocolVersion
		{
			get { return ProtocolVersion.Protocol3; }
		}

		public PimDataType ItemType
		{
			get { return PimDataType.Contacts; }
		}
		#endregion

		#region IContacts Members

		IContactAccounts IContacts.Accounts
		{
			get { return accounts; }
		}

		public ContactAccounts Accounts
		{
			get { return accounts; }
		}

		///
		/// <summary>
		/// Provides access to group data in sync with the device
		/// </summary>
		public ContactGroups Groups
		{
			get { return groups; }
		}

		IContactGroups IContacts.Groups
		{
			get { return groups; }
		}

		public Contacts2 ContactList
		{
			get { return contacts; }
		}

		IContactList IContacts.ContactList
		{
			get { return contacts; }
		}

		public ContactOptions Options
		{
			get { return options; }
		}

		IContactOptions IContacts.Options
		{
			get { return options; }
		}

		#endregion
	}

	/// <summary>
	/// The contact items in sync with the device
	/// </summary>
	internal class Contacts2: DataItemList<ContactItem, IContact>, IContactList, IAdroidSyncdItem
	{
		Contacts owner;
		Device device;
		ItemListSyncState syncState;
		/// <summary>
		/// Shared by every instance: it seeds the next semi-random id and then holds the last id
		/// that CreateItem handed out.
		/// </summary>
		static int id;
		
		internal Contacts2(Contacts owner, Device device)
		{
			this.owner = owner;
			this.device = device;
		}

		public bool EnsureSynchronized()
		{
			if(syncState != ItemListSyncState.Synchronized)
			{
				Task task = this.Sync(null, null);
				// -1 waits without a time limit.
				return task.Wait(-1);
			}
			return true;
		}

		public Task Sync(TaskOutputHandler callerCallback, object callerObject)
		{
			return this.Sync(100, null, callerCallback, callerObject);
		}

		public Task Sync(int pageItems, TaskInput position, TaskOutputHandler callerCallback, object callerObject)
		{
			// Changes only this list's state; a standalone sync leaves the owner's syncState as it
			// is.
			syncState = ItemListSyncState.Synchronizing;

			IQPacket p = new IQPacket(IQPacketType.get,
					new ContactQuery(
					MediaAction.sync, pageItems
				)
			);
			return device.Connection.Send(p, new IQResponseEventHandler(ProcessContacts), position, callerCallback, callerObject);
		}

		/// <summary>
		/// Handles one page of contacts, both for this list's Sync and for the owner's CommitTask.
		/// On the first page it empties the list and zeroes the group counts. It then adds each
		/// contact and raises the count of each group the contact belongs to. For paged responses
		/// the page's items are also handed back through e.PageItems; otherwise PageItems is set to
		/// null.
		/// </summary>
		internal void ProcessContacts(object sender, IQResponseEventArgs e)
		{
			if(e.State == IQResponseType.response)
			{
				// Locks the list while it is cleared and refilled.
				lock(this.SyncRoot())
				{


					ContactResponse response = e.GetResponse<ContactResponse>();
					bool paging = response.IsPaging;
					if(response.IsFirstPage)
					{
						ListClear(); //Only clear if this is the first page.

						// Rebuilds the group id index and zeroes the counts, so counts from an
						// earlier sync are not added to.
						owner.Groups.ResetGroupCounts();
					}
					ArrayList responsePage = null;
					if(response.items != null)
					{
						// responsePage stays null for unpaged responses, which is why items are
						// added to it only when paging is true.
						if(response.IsPaging)
						{
							responsePage = new ArrayList(response.items.Length);
						}
						foreach(ContactResponse.ContactNode c in response.items)
						{
							//Assemble all values into a new item.

							ContactItem i = new ContactItem(owner, c);
							ListAdd(i);
							if(paging)
							{
								responsePage.Add(i);
							}
							//Update counts on the groups they are a member of.
							foreach(ContactGroupId g in i.Groups)
							{
								// Group ids with no indexed group are skipped; for example, a
								// contact in groups 4 and 7 when only 4 is indexed raises only
								// group 4's count, by one.
								ContactGroup tmp = owner.Groups.GetContactGroupById(g.IdValue);
								if(tmp != null)
								{
									tmp.groupCount++;
								}
							}
							i.AcceptChanges();
						}
					}
			
					e.PageItems = responsePage;

					// Set after every successful page, so the list reads Synchronized even while
					// later pages may still follow.
					syncState = ItemListSyncState.Synchronized;
                }
            }
			else
			{
				syncState = ItemListSyncState.FailedSync;
			}

			return;
		}
		
		/// <summary>
		/// Submits any changes made to the items in this collection back to Contacts.
		/// </summary>
		/// <returns></returns>
		public Task Submit(TaskOutputHandler callerCallback, object callerObject)
		{
			return Submit(callerCallback, null, callerObject);
		}
		
		public Task Submit(TaskOutputHandler callerCallback, ItemCommitHandler callback, object callerObject)
		{
			// Only a completed commit moves the state back to Synchronized; CommitComplete makes
			// no other change.
			syncState = ItemListSyncState.Committing;

			CommitTask commit = new CommitTask(device.Connection, new TaskOutputHandler(CommitComplete), callerCallback, callerObject);
			
			// Only the items returned by GetChanges are sent, each as its own submit added to one
			// CommitTask.
			ContactItem[] itemChanges = GetChanges();

			foreach(ContactItem i in itemChanges)
			{
				commit.Add(i.Submit(callback, callerObject));
			}
			
			commit.Start();

			return commit;
		}

		private void CommitComplete(object sender, TaskOutputEventArgs e)
		{
			if(e.Type == TaskOutputType.Complete)
			{
				syncState = ItemListSyncState.Synchronized;
			}
			return;
		}

		/// <summary>
		/// Retrieves the contact that holds the given phone number.
		/// </summary>
		public IContact GetItemByPhoneNumber(string phoneNumber)
		{
			foreach(ContactItem c in this)
			{
				foreach(IPhoneNumber n in c.PhoneNumbers)
				{
					// Returns the first contact, in list order, that has any matching number; null
					// when none does.
					if(PhoneNumberUtility.Matches(n.Number, phoneNumber, false))
					{
						return c;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Retrieves the display name of the contact that holds the given phone number.
		/// </summary>
		public string GetDisplayNameByPhoneNumber(string phoneNumber)
		{
			foreach(ContactItem c in this)
			{
				foreach(IPhoneNumber n in c.PhoneNumbers)
				{
					if(PhoneNumberUtility.Matches(n.Number, phoneNumber, false))
					{
						return c.DisplayName;
					}
				}
			}
			return null;
		}

		IContact IContactList.GetItemById(int id)
		{
			return GetItemById(id);
		}

		public ContactItem GetItemById(int id)
		{
			// Id 0 is never matched and returns null at once.
			if(id != 0)
			{
				foreach(ContactItem c in this)
				{
					if(c.WinCellID == id)
					{
						return c;
					}
				}
			}
			return null;
		}
		
		/// <summary>
		/// Creates a new member in the items collection.
		/// </summary>
		/// <returns>An IContact that represents the contact item newly created.</returns>
		public IContact CreateItem()
		{
			ContactItem c = new ContactItem(owner);
			// Seeds a new Random with the previous id and takes its first value. Starting from 0,
			// each call chains seed to result, so the ids follow the same sequence on every run.
			Random  rndNext = new Random(Contacts2.id);
			Contacts2.id = rndNext.Next();
			
			// Set a semi-random ID number.
			c.WinCellID = Contacts2.id;
			
			Add(c);
			return c;
		}
		
		public IContact CreateItem(string givenName, string familyName, string primaryPhoneNumber)
		{
			IContact theItem = CreateItem();
			
			theItem.GivenName = givenName;
			theItem.FamilyName = familyName;
			// The given primary number is stored as the home number.
			theItem.HomeNumber = primaryPhoneNumber ;

			return theItem;
		}

		#region ISyncdItem Members

		public SyncItemType SyncItemType
		{
			get
			{
				return SyncItemType.Pim;
			}
		}
	
		public ItemListSyncState SyncState
		{
			get
			{ 
				return syncState;
			}
			internal set
			{
				syncState = value;
			}
		}

		public ProtocolVersion ProtocolVersion
		{
			get
			{
				return ProtocolVersion.Protocol3;
			}
		}
		#endregion
		
		/// <summary>
		/// Removes the item at index from the collection.
		/// </summary>
		/// <param name="index">Index of the item to remove.</param>
		void IContactList.RemoveAt(int index)
		{
			RemoveAt(index);
			return;
		}

		/// <summary>
		/// The object representing the given indexed member, member at index.
		/// </summary>
		IContact IContactList.this[int index]
		{
		    get { return base[index]; }
		}

		int IAdroidSyncdItem.SyncVersion
		{
			get { return syncVersion; }
		}
	}

	/// <summary>
	/// Collection of IContactGroup items
	/// </summary>
	internal class ContactGroups: DataItemList<ContactGroup, IContactGroup>, IContactGroups, IAdroidSyncdItem
	{
		#region Variables
		private Contacts owner;
		private Device currentDevice;
		private ItemListSyncState syncState;
		/// <summary>
		/// Id-to-group map built by ResetGroupCounts; it is null until that method first runs and
		/// is read only by GetContactGroupById.
		/// </summary>
		private Dictionary<int, ContactGroup> groupIndex;
		#endregion
		
		internal ContactGroups(Contacts owner)
		{
			this.owner = owner;
			this.currentDevice = owner.Device;
		}

		public Task Sync(TaskOutputHandler callerCallback, object callerObject)
		{
			syncState = ItemListSyncState.Synchronizing;

			return ContactQueries.SyncGroups(currentDevice.Connection, new IQResponseEventHandler(GroupHandler), callerCallback, callerObject);
		}

		internal void GroupHandler(object sender, IQResponseEventArgs e)
		{
			if(e.State == IQResponseType.response)
			{
				// Each successful response replaces the whole group list; no paging is handled
				// here.
				ListClear();

				ContactGroupResponse response = e.GetResponse<ContactGroupResponse>();
				if(response.items != null)
				{
					foreach(ContactGroupNode g in response.items)
					{
						ContactGroup group = new ContactGroup(owner, g);
						ListAdd(group);
						group.AcceptChanges();
					}
				}

				syncState = ItemListSyncState.Synchronized;
			}
			else
			{
				syncState = ItemListSyncState.FailedSync;
			}
			return;
		}

		/// <summary>
		/// Indexes the groups by id and sets their member counts to zero
		/// </summary>
		public void ResetGroupCounts()
		{
			// Built from owner.Groups, which is this same list. When two groups share an id, only
			// the first is indexed and only its count is reset.
			groupIndex = new Dictionary<int, ContactGroup>(Count);
			foreach(ContactGroup group in owner.Groups)
			{
				if(!groupIndex.ContainsKey(group.WinCellID))
				{
					groupIndex.Add(group.WinCellID, group);
					group.groupCount = 0;
				}
			}
		}

		/// <summary>
		/// Gets a contactgroup identified by its ID from the index
		/// </summary>
		/// <param name="id">ID of the contactgroup to search for</param>
		/// <returns>the contactgroup, if found, or null otherwise</returns>
		public ContactGroup GetContactGroupById(int id)
		{
			ContactGroup returnItem = null;
			// Requires ResetGroupCounts to have run first, because groupIndex is null before that.
			groupIndex.TryGetValue(id, out returnItem);
			return returnItem;
		}

		/// <summary>
		/// Creates a new ContactGroup in the local cache of the contactgroup list
		/// </summary>
		public IContactGroup CreateContactGroup()
		{
			ContactGroup returnItem = new ContactGroup(owner);
			Add(returnItem);
			return returnItem;
		}

		/// <summary>
		/// Creates a new ContactGroup with a defined name in the local contactgroups list
		/// </summary>
		/// <param name="name">The name to initialize the new Contactgroup with</param>
		/// <returns></returns>
		public IContactGroup CreateContactGroup(string name)
		{
			ContactGroup c = new ContactGroup(owner, name);
			Add(c);
			return c;
		}

		IContactGroup IContactGroups.GetItemByName(string name)
		{
			return GetItemByName(name);
		}

		/// <summary>
		/// Gets a ContactGroup with GroupName == name
		/// </summary>
		public ContactGroup GetItemByName(string name)
		{
			foreach ( ContactGroup g in this )
			{
				// Case-insensitive name match; the first match in list order wins.
				if ( String.Compare(g.Name, name, true) == 0 )
				{
					return g;
				}
			}
			return null;
		}

		IContactGroup IContactGroups.GetItemById(int id)
		{
			return GetItemById(id);
		}

		/// <summary>
		/// Retrieves an item where ContactGroup.WinCellID == id
		/// </summary>
		public ContactGroup GetItemById(int id)
		{
			foreach ( ContactGroup g in this )
			{
				if ( g.WinCellID == id )
				{
					return g;
				}
			}
			return null;
		}

		public Task Submit(TaskOutputHandler callerCallback, object callerObject)
		{
			return Submit(callerCallback, null, callerObject);
		}

		public Task Submit(TaskOutputHandler callerCallback, ItemCommitHandler callback, object callerObject)
		{
			syncState = ItemListSyncState.Committing;

			CommitTask commit = new CommitTask(currentDevice.Connection, new TaskOutputHandler(CommitComplete), callerCallback, callerObject );

			ContactGroup[] groupChanges = GetChanges();

			foreach(ContactGroup group in groupChanges)
			{
				commit.Add(group.Submit(callback, callerObject));
			}
			
			commit.Start();

			return commit;
		}
		
		private void CommitComplete(object sender, TaskOutputEventArgs e)
		{
			if(e.Type == TaskOutputType.Complete)
			{
				syncState = ItemListSyncState.Synchronized;
			}
			else
			{
				// Unlike Contacts2, a failed group commit marks this list FailedSync.
				syncState = ItemListSyncState.FailedSync;
			}
		}

		#region ISyncdItem Members

		public SyncItemType SyncItemType
		{
			get
			{
				return SyncItemType.Pim;
			}
		}

		public ItemListSyncState SyncState
		{
			get { return syncState; }
			internal set { syncState = value; }
		}

		public ProtocolVersion ProtocolVersion
		{
			get {return ProtocolVersion.Protocol3;}
		}
		#endregion

		void IContactGroups.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		IContactGroup IContactGroups.this[int index]
		{
		    get { return base[index]; }
		}

		int IAdroidSyncdItem.SyncVersion
		{
			get { return syncVersion; }
		}
	}

	/// <summary>
	/// Collection of the contact accounts on the device
	/// </summary>
	internal class ContactAccounts: List<IContactAccount>, IContactAccounts, IAdroidSyncdItem
	{
		#region Variables
		Device device;
		ItemListSyncState syncState;

		/// <summary>
		/// Raised by one on each successful account response and folded into Contacts.SyncVersion.
		/// </summary>
		private int syncVersion;
		#endregion

		internal ContactAccounts(Device device)
		{
			this.device = device;
		}

		public Task Sync(TaskOutputHandler callerCallback, object callerObject)
		{
			syncState = ItemListSyncState.Synchronizing;

			return ContactQueries.SyncAccounts(device.Connection, new IQResponseEventHandler(ProcessContactAccounts), callerCallback, callerObject);
		}

		#region Handlers
		internal void ProcessContactAccounts(object sender, IQResponseEventArgs e)
		{
			if(e.State == IQResponseType.response)
			{
				// Each response replaces the account list as a whole.
				Clear();
				ContactAccountResponse response = e.GetResponse<ContactAccountResponse>();
				if(response.items != null)
				{
					foreach(ContactAccountResponse.AccountNode acct in response.items)
					{
						ContactAccount account = new ContactAccount(acct);
						
						Add(account);
					}
				}
				this.syncVersion++;
				syncState = ItemListSyncState.Synchronized;
			}
			else
			{
				syncState = ItemListSyncState.FailedSync;
			}
			return;
		}
		#endregion

		#region IContactAccounts Members

		public IContactAccount CreateItem()
		{
			// Accounts come only from device responses; creating one locally throws.
			throw new NotSupportedException();
		}

		public IContactAccount CreateItem(string accountName)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Retrieves an item where IContactAccount.Name == accountName
		/// </summary>
		/// <param name="accountName">Name of the account that you are looking for</param>
		/// <returns>The account if found; null otherwise</returns>
		public IContactAccount GetItemByAccountName(string accountName)
		{
			foreach ( IContactAccount a in this )
			{
				// Case-insensitive account name match; the first match wins, and null means none
				// matched.
				if ( String.Compare(a.Name, accountName, true) == 0 )
				{
					return a;
				}
			}
			return null;
		}
		#endregion

		#region ISyncdItem Members
		public SyncItemType SyncItemType
		{
			get
			{
				return SyncItemType.Pim;
			}
		}
		
		public ItemListSyncState SyncState
		{
			get { return syncState; }
			internal set { syncState = value; }
		}
		
		public int SyncVersion
		{
			get { return syncVersion; }
		}

		public ProtocolVersion ProtocolVersion
		{
			get {return ProtocolVersion.Protocol1;}
		}
		#endregion

		void IContactAccounts.RemoveAt(int index)
		{
			RemoveAt(index);
		}

		IContactAccount IContactAccounts.this[int index]
		{
		    get { return base[index]; }
		}
	}
}
