/*
 * Base container that raises events around item changes. OZ and PZ wrap an item and a change kind
 * in NWH for ItemChanging and OHB. QZ and RZ wrap an item and a state in LWH for StateChanging and
 * UZ.
 */
using System.Threading;

namespace A
{
	public abstract class FTB : GWH
	{
		protected int SyncVersionField;

		public int SyncVersion => SyncVersionField;

		public event MWH ItemChanging;

		public event MWH OHB;

		public event KWH StateChanging;

		public event KWH UZ;

		protected FTB()
		{
		}

		public int NHB()
		{
			return Interlocked.Increment(ref SyncVersionField);
		}

		public void OZ(IDeviceItem I, JWH Z)
		{
			NWH args = new NWH(I, Z);
			SZ(args);
		}

		public void PZ(IDeviceItem I, JWH Z)
		{
			NWH args = new NWH(I, Z);
			OL(args);
		}

		public void QZ(IDeviceItem I, IWH Z)
		{
			LWH args = new LWH(I, Z);
			TZ(args);
		}

		public void RZ(IDeviceItem I, IWH Z)
		{
			LWH args = new LWH(I, Z);
			EN(args);
		}

		protected virtual void SZ(NWH I)
		{
			ItemChanging?.Invoke(this, I);
		}

		protected virtual void OL(NWH I)
		{
			OHB?.Invoke(this, I);
		}

		protected virtual void TZ(LWH I)
		{
			StateChanging?.Invoke(this, I);
		}

		protected virtual void EN(LWH I)
		{
			UZ?.Invoke(this, I);
			// Each raised UZ is followed by an atomic increment of SyncVersion.
			NHB();
		}

		public abstract void ListRemove(IDeviceItem item);
	}
}
