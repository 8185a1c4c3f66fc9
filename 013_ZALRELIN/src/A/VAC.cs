/*
 * Contact module that owns a ContactAccountList, an XAC list of ContactGroup items and a WAC list
 * of Contact items, plus a ContactPropertyLabelList. Each list is exposed under both a concrete
 * property and an interface property. Z starts an MCC load task when the device reports a version.
 * NHB waits for a pending or new sync, py resets every state and clears the lists, and
 * OnSyncCompleted records the outcome in syncState.
 */
using ZALRELIN;
using ZALRELIN.Device;


namespace A
{
    internal class VAC : FZH, KBI, IDeviceModule, ISyncVersioned
    {
        private TZB device;

        private WAC userLists;

        private XAC attendees;

        private ContactAccountList primaryItems;

        private ContactPropertyLabelList extraItems;

        private ZGK syncState;

        private IDeviceTask pendingSync;

        private string backupPath;

        public VAC(TZB device, string backupPath)
        {
            this.device = device;
            this.backupPath = backupPath;
            this.primaryItems = new ContactAccountList(device);
            // XAC reads the device back through PS, so device must be assigned before this line.
            this.attendees = new XAC(this);
            this.userLists = new WAC(this, device);
            this.extraItems = new ContactPropertyLabelList();
        }

        public IDeviceTask Z(SyncCompletedHandler handler, object state)
        {
            // Forwards with a progress range of 100 and no progress sink.
            return this.Z(100, null, handler, state);
        }

        public IDeviceTask Z(int progressRange, LBI progress, SyncCompletedHandler handler, object state)
        {
            // Without a known version, a plain ITK comes back and no load starts.
            if (this.device.VC != default(VersionKind))
            {
                var scd = new MCC(this, this.device.WC, this.device.VC, handler, state);
                bool flag = scd.IB();
                return scd;
            }
            return new ITK();
        }

        public bool NHB()
        {
            bool result = false;
            IDeviceTask aGK = this.pendingSync;
            // A recorded pending task is waited on first. If it succeeds, its result is returned
            // at once.
            if (this.syncState == ZGK.NHB)
            {
                if (aGK != null)
                {
                    result = aGK.BE();
                    if (result)
                    {
                        return result;
                    }
                }
            }
            // Any state other than AB starts a fresh sync and blocks on BE for its result.
            if (this.syncState != ZGK.AB)
            {
                IDeviceTask aGK2 = this.Z(null, null);
                return aGK2.BE();
            }
            return result;
        }

        internal void py()
        {
			// All three synced lists share one reset value. The label list is neither reset nor
			// cleared here.
			ZGK zGK = ZGK.I;
			this.syncState = zGK;
			this.userLists.SyncState = zGK;
			this.primaryItems.SyncState = zGK;
			this.attendees.SyncState = zGK;
			this.primaryItems.Clear();
			this.attendees.ListClear();
			this.userLists.ListClear();
		}

        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            this.pendingSync = null;
            // IHK.I marks success and gives AB. Any other result sets ZGK.Z.
            if (e.Result == IHK.I)
            {
                this.syncState = ZGK.AB;
                return;
            }
            this.syncState = ZGK.Z;
        }

		public TZB PS
		{
			get
			{
				return this.device;
			}
		}

		public ZGK SyncState
		{
			get
			{
				return this.syncState;
			}
			set
			{
				this.syncState = value;
			}
		}

		public int SyncVersion
		{
            get
            {
                // Sum of the three list versions; for example, versions 2, 3 and 1 give 6. The
                // label list does not count.
                return primaryItems.SyncVersion + this.attendees.SyncVersion + this.userLists.SyncVersion;
            }
		}

		public AHK CB
		{
			get
			{
				return AHK.DB;
			}
		}

		public OZH XF
		{
			get
			{
				return OZH.RC;
			}
		} 

		NZH FZH.YT
		{
			get
			{
				return this.primaryItems;
			}
		}

		public ContactAccountList YT
		{
			get
			{
				return this.primaryItems;
			}
		}

		public XAC EH
		{
			get
			{
				return this.attendees;
			}
		}

		MZH FZH.EH
		{
			get
			{
				return this.attendees;
			}
		}

		public WAC KQ
		{
			get
			{
				return this.userLists;
			}
		}

		LZH FZH.KQ
		{
			get
			{
				return this.userLists;
			}
		}

		public ContactPropertyLabelList ZT
		{
			get
			{
				return this.extraItems;
			}
		}

		HZH FZH.ZT
		{
			get
			{
				return this.extraItems;
			}
		}
    }
}
