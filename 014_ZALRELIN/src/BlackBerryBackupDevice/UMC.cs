/*
 * Presents a BlackBerry device's storage as three VMC entries for photos, music and recordings,
 * handed out through WEI-typed properties. The constructor builds all three together, each with a
 * PXH kind and a name from XMC.I, so those properties never return null. Subscribers attach to a
 * change event through a lock-free add and remove, and SyncVersion hands out a rising counter.
 */
using System;

namespace BlackBerryBackupDevice
{
	class UMC : VEI, ISyncVersioned
	{
		BlackBerryDevice device;
		VMC photos;
		VMC music;
		VMC recordings;
		/// <summary>
		/// Next value SyncVersion will hand out; starts at 0.
		/// </summary>
		int syncVersion;
		EventHandler changed;

		public UMC(BlackBerryDevice device)
		{
			this.device = device;
			this.photos = new VMC(PXH.photos, XMC.I(1504));
			this.music = new VMC(PXH.music, XMC.I(1515));
			this.recordings = new VMC(PXH.recordings, XMC.I(1524));
		}

		void RaiseChanged()
		{
			// The local copy keeps a handler removed on another thread after the null check from
			// turning the call into a null invoke.
			EventHandler i = this.changed;
			if (i != null)
			{
				i(this, EventArgs.Empty);
			}
		}

		internal void OHB()
		{
		}

		public WEI DD
		{
			get
			{
				return this.photos;
			}
		}

		public WEI UQ
		{
			get
			{
				return this.music;
			}
		}

		public WEI VQ
		{
			get
			{
				return this.recordings;
			}
		}

		public event EventHandler WQ
		{
			add
			{
				EventHandler eventHandler = this.changed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					// Retries until no other thread replaced the field between the read and the
					// exchange, so concurrent subscriptions are not lost.
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, (EventHandler)Delegate.Combine(eventHandler2, value), eventHandler);
				}
				while (eventHandler != eventHandler2);
			}
			remove
			{
				EventHandler eventHandler = this.changed;
				EventHandler eventHandler2;
				do
				{
					eventHandler2 = eventHandler;
					eventHandler = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.changed, (EventHandler)Delegate.Remove(eventHandler2, value), eventHandler);
				}
				while (eventHandler != eventHandler2);
			}
		}

		public ZGK SyncState
		{
			get
			{
				return ZGK.I;
			}
		}

		public AHK CB
		{
			get
			{
				return AHK.I;
			}
		}

		public int SyncVersion
		{
			get
			{
				// Post-increment: successive reads return 0, 1, 2, so merely reading the property
				// advances it.
				int result = this.syncVersion;
				this.syncVersion = result + 1;
				return result;
			}
		}
	}
}
