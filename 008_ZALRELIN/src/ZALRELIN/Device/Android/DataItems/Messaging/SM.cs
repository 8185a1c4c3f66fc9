/*
 * Forwards a flag set, a sync start and a sync-state read to this.I.GZ.XB.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	internal partial class SM
	{
		internal void HZ()
		{
			this.I.GZ.XB.GZ.CB = true;
		}

		public MMK HN(BKK I, object Z)
		{
			return this.I.GZ.XB.KB(I, Z);
		}

		public RJK GZ
		{
			get { return this.I.GZ.XB.SyncState; }
		}

	}
}
