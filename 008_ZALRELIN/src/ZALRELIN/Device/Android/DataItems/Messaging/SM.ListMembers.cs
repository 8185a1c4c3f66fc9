/*
 * Holds the AndroidSmsManager passed to the constructor and the sync-state field for the SMS
 * thread list, and routes the explicit NOH members and QJK.SyncVersion straight to the
 * DataItemList base.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using ZALRELIN.Device;

	internal partial class SM : ZALRELIN.Device.DataItemList<AndroidSmsThread, OOH>, NOH, APH, WJK, UJK, QJK, TJK
	{
		private AndroidSmsManager I;
		private RJK ny;

		internal SM(AndroidSmsManager I)
		{
			this.I = I;
		}

		void NOH.Clear()
		{
			base.Clear();
		}

		bool NOH.UL(OOH I)
		{
			return base.Remove(I);
		}

		void NOH.RemoveAt(int I)
		{
			base.RemoveAt(I);
		}

		OOH NOH.get_VL(int I)
		{
			return base[I];
		}

		int QJK.SyncVersion
		{
			get { return base.HZ; }
		}
	}
}
