/*
 * Loads, saves and looks up the messages of one SMS thread. KB calls SL.Z when the thread's GZ
 * flag is set, and otherwise calls SL.I with the thread's WC. OnMessagesReceived rebuilds the list
 * and writes the message count, unread count and read flag back to the thread. LB sorts the
 * messages by time and then id, and sends each changed message's request through one CK.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System;
	using System.Collections.Generic;

	using O = A.ROH;
	using Z3 = ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler;

	using R1 = ZALRELIN.Device.Android.Protocols.Packets.SmsResponse.SmsNode;

	partial class TM
	{
		public MMK KB(BKK I, object Z)
		{
			ny = RJK.Loading;
			if (((VVD<AndroidSmsThread.XM>)this.I).GZ)
				return SL.Z(this.I.GZ, new Z3(OnMessagesReceived), I, Z);
			else
				return SL.I(this.I.GZ, this.I.WC, new Z3(OnMessagesReceived), I, Z);
		}

		private void OnMessagesReceived(object I, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs Z)
		{
			if (Z.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response)
			{
				base.ListClear();
				int unread = 0;
				var _response = Z.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.SmsResponse>();
				if (_response.items != null)
				{
					foreach (R1 item in _response.items)
					{
						WM local = new WM(this.I, item);
						// Only Received messages with BO false count as unread, so other message
						// types never add to EO.
						if (local.XN == WOH.Received)
						{
							if (!local.BO)
								unread++;
						}
						base.ListAdd(local);
						local.YQ();
					}
				}
				this.I.DO = base.Count;
				this.I.EO = unread;
				this.I.GO = (unread == 0);
				// Only thread id 0 takes its preview text and time from the loaded messages. Here
				// "last" means last in response order, because the list is not sorted on load.
				if (this.I.WC == 0 && base.Count > 0)
				{
					WM last = (WM)this[base.Count - 1];
					this.I.FO = last.UN;
					this.I.WN = last.WN;
				}
				this.I.YQ();
				ny = RJK.Completed;
			}
			else
				ny = RJK.Failed;
			// The caller's callback travels in UserState and runs after both success and failure.
			BKK _callback = Z.UserState as BKK;
			if (_callback != null)
				_callback(this, Z.ToSyncCompletedEventArgs(YN.I));
		}

		public MMK LB(BKK I, object Z)
		{
			return LB(I, null, Z);
		}

		public MMK LB(BKK I, DKK Z, object AB)
		{
			ny = RJK.Saving;
			base.ListSort(new Comparison<WM>(CompareMessages));
			CK _sm = new CK(this.I.GZ, new BKK(OnSaveCompleted), I, AB);
			WM _single;
			WM[] _smsUnits = base.GetChanges();
			for (int i = 0; i < _smsUnits.Length; i++)
			{
				_single = _smsUnits[i];
				_sm.UF(_single.GZ(Z, AB));
			}
			_sm.FB();
			return _sm;
		}

		/// <remarks>
		///  Sort by : 
		///  (1) time stamp, earliest first ; 
		///  (2) id of entry, earliest first
		///  </remarks>
		private int CompareMessages(WM I, WM Z)
		{
			int value;
			var dt = I.WN;
			value = dt.CompareTo(Z.WN);
			if (value == 0)
			{
				int v = I.WC;
				value = v.CompareTo(Z.WC);
			}
			return value;
		}

		private void OnSaveCompleted(object I, CKK Z)
		{
			if (Z.IB == AKK.SUCCESS)
			{
				// If the thread had no pending changes, RT and TT bracket the updates to DO, FO
				// and WN, followed by YQ. A thread that already has changes is updated without
				// them.
				bool UI = this.I.BU == YVD.Unchanged;
				if (UI)
				{
					this.I.RT();
				}
				this.I.DO = base.Count;
				if (this.I.WC == 0)
				{
					if (base.Count > 0)
					{
						WM last = (WM)this[base.Count - 1];
						this.I.FO = last.UN;
						this.I.WN = last.WN;
					}
				}
				if (UI)
				{
					this.I.TT();
					this.I.YQ();
				}
				ny = RJK.Completed;
			}
		}

		O MOH.UD(int I)
		{
			return UD(I);
		}

		public WM UD(int I)
		{
			foreach (WM Z in (IEnumerable<O>)this)
			{
				if (Z.WC == I)
					return Z;
			}
			return null;
		}

		public WM JB(SOH I, string Z, string AB)
		{
			// The WM constructor gives the new message the next local id from the manager's
			// counter. It is stamped with the current time and typed Received.
			WM item = new WM(this.I);
			item.VN = I;
			item.SN = Z;
			item.UN = AB;
			item.WN = DateTime.Now;
			item.XN = WOH.Received;
			Add(item);
			return item;
		}

		O MOH.JB(SOH I, string Z, string AB)
		{
			return JB(I, Z, AB);
		}


		#region storage : properties : extended ( ex )

		/// <summary>
		/// Counts every message with BO false, whatever its type, unlike the load callback, which
		/// counts only Received ones.
		/// </summary>
		public int HZ
		{
			get
			{
				int _result = 0;
				foreach (WM Z in (IEnumerable<O>)this)
				{
					if (!Z.BO)
						_result++;
				}
				return _result;
			}
		}

		public VJK OB
		{
			get { return VJK.SmsMessagingSync; }
		}

		public RJK SyncState
		{
			get
			{
				return ny;
			}
		}

		public SJK PB
		{
			get { return SJK.sms; }
		}

		#endregion
	}
}
