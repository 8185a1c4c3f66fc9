/*
 * Holds the owning AndroidSmsThread and the sync-state field for that thread's message list, and
 * routes the explicit MOH members and QJK.SyncVersion to the DataItemList base.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System.Collections.Generic;

	using O = A.ROH;

	internal partial class TM : ZALRELIN.Device.DataItemList<WM, O>, MOH, WJK, UJK, QJK, TJK
	{
		private AndroidSmsThread I;
		private RJK ny;

		internal TM(AndroidSmsThread I)
		{
			this.I = I;
		}

		void MOH.Clear()
		{
			base.Clear();
		}

		bool MOH.UL(O I)
		{
			return base.Remove(I);
		}

		void MOH.RemoveAt(int I)
		{
			base.RemoveAt(I);
		}

		O MOH.get_VL(int I)
		{
			return base[I];
		}

		int QJK.SyncVersion
		{
			get { return base.HZ; }
		}
	}
}
