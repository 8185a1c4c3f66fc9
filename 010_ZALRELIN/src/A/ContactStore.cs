/*
 * Owns four entry lists, builds them in the constructor and exposes each through its own
 * interface. Z queues a sync task from each list into one RUK, and OnSyncCompleted turns its
 * result into syncState. YB picks between doing nothing, syncing only when not yet synced, and
 * clearing everything. SyncVersion adds up the lists' versions.
 */
using ZALRELIN;
using ZALRELIN.Device;

namespace A
{
	class ContactStore : FZH
	{
		public ContactStore( XZ device)
		{
			this.device = device;
			itemList = new ContactEntryList( this);
			entryList = new ContactGroupEntryList( this);
			recordList = new ContactAccountEntryList( this);
			groupList = new ContactLabelEntryList( this);
		}

		public LZH KQ
		{
			get { return itemList; }
		}

		public MZH EH
		{
			get { return entryList; }
		}

		public NZH YT
		{
			get { return recordList; }
		}

		public HZH ZT
		{
			get { return groupList; }
		}

		public OZH XF {
			get { return OZH.All; }
		}

		public IDeviceTask Z( SyncCompletedHandler handler, object state)
		{
			RUK sync =
				new RUK( new SyncCompletedHandler( OnSyncCompleted)
				, handler, null, state);
			// Tasks are queued in a fixed order: account records, group entries, labels, then
			// contact items.
			sync.VF( (IDeviceTask)recordList.NHB( null, LHB.I));
			sync.VF( (IDeviceTask)entryList.NHB( null, LHB.I));
			sync.VF( (IDeviceTask)groupList.NHB( null, LHB.I));
			sync.VF( (IDeviceTask)itemList.NHB( null, LHB.I));
			// The RUK is returned whatever IB reports; the outcome arrives later through the
			// handlers.
			bool started = sync.IB();
			return sync;
		}

		/// <summary>
		/// Passed to RUK next to the caller's handler; syncState is ZGK.Z only when the result is
		/// IHK.Z, and ZGK.MB for any other result.
		/// </summary>
		private void OnSyncCompleted( object sender, SyncCompletedEventArgs e)
		{
			if ( e.Result == IHK.Z)
			{
				syncState = ZGK.Z;
			}
			else
			{
				syncState = ZGK.MB;
			}
		}

		 public IDeviceTask XB( SyncCompletedHandler handler, object state)
		{
			// Two lists are emptied with Clear and two with ListClear; no device call is made, and
			// the store is then marked as synced.
			recordList.Clear();
			itemList.ListClear();
			entryList.ListClear();
			groupList.Clear();
			syncState = ZGK.Z;
			return new TTK( true, handler, state);
		}

		 /// <summary>
		 /// OBI.Z completes at once, OBI.AB syncs only when syncState is not ZGK.Z, OBI.MB clears,
		 /// and any other value throws.
		 /// </summary>
		 public IDeviceTask YB( OBI mode, SyncCompletedHandler handler, object state)
		{
			switch ( mode)
			{
			case OBI.Z:
				return new TTK( true, handler, state);
			case OBI.AB:
				if ( ZGK.Z == syncState)
					return new TTK( true, handler, state);
				return Z( handler, state);
			case OBI.MB:
				return XB( handler, state);
			}
			throw new System.ArgumentOutOfRangeException( KHB.I( 67));
		}

		 /// <summary>
		 /// Returns null for every mode.
		 /// </summary>
		 public IDeviceTask ZB( OBI mode, SyncCompletedHandler handler, object state)
		{
			return null;
		}

		 public XZ PS {
			get { return device; }
		}

		 public ZGK SyncState
		{
			get { return syncState; }
		}

		 public int SyncVersion {
			get {
				// For versions 1, 2, 0 and 4 the sum is 7.
				return recordList.SyncVersion
					+ entryList.SyncVersion
					+ groupList.SyncVersion
					+ itemList.SyncVersion;
			}
		}

		 public AHK CB
		{
			get {
				return AHK.DB;
			}
		}

		 /// <summary>
		 /// WO and XO both forward to the contact item list.
		 /// </summary>
		 public SEI WO
		{
			get {
				return itemList.WO;
			}
		}

		 public IDeviceTask XO( SyncCompletedHandler handler, object state)
		{
			return itemList.XO( handler, state);
		}

		private XZ device;
		private ContactEntryList itemList;
		private ContactGroupEntryList entryList;
		private ContactAccountEntryList recordList;
		private ContactLabelEntryList groupList;
		private ZGK syncState;
	}
}
