/*
 * Loads, saves and searches the list of SMS threads. KB sets SyncState to Loading and passes
 * OnThreadsReceived to SL.I. On a response, that callback rebuilds the list from the returned
 * items, adds an id-0 thread when it has messages, and ends in Completed, or Failed otherwise. LB
 * sorts the threads, puts each changed thread's request into one CK and starts it, and
 * OnSaveCompleted sets Completed only on SUCCESS.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System;
	using System.Collections.Generic;

	using Z3 = ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventHandler;

	partial class SM
	{
		internal void Reset()
		{
			SyncState = RJK.None;
			base.ListClear();
		}

		public MMK KB(BKK I, object Z)
		{
			SyncState = RJK.Loading;
			return SL.I(this.I.GZ, new Z3(OnThreadsReceived), I, Z);
		}

		private void OnThreadsReceived(object I, ZALRELIN.Device.Android.Protocols.Packets.IQResponseEventArgs Z)
		{
			if (Z.State == ZALRELIN.Device.Android.Protocols.Packets.IQResponseType.response)
			{
				// The list is replaced whole on every successful response, so threads added
				// locally before it arrives are dropped.
				base.ListClear();
				AndroidSmsThread _unknownThread;
				ZALRELIN.Device.Android.Protocols.Packets.SmsThreadResponse _threads = Z.GetResponse<ZALRELIN.Device.Android.Protocols.Packets.SmsThreadResponse>();
				if (_threads.items != null)
				{
					bool optUnreadFirst = this.I.GZ.ZB.GZ();
					foreach (var item in _threads.items)
					{
						AndroidSmsThread _thread = new AndroidSmsThread(this.I, item);
						Add(_thread);
						_thread.YQ();
					}
				}
				// A thread with id 0 gathers messages that belong to no listed thread. Its message
				// sync is started and FE(-1) is called before Count is read, and the thread is
				// added only if that sync left at least one message.
				_unknownThread = new AndroidSmsThread(this.I, 0, string.Empty, 0, string.Empty, string.Empty, DateTime.Now, false);
				MMK _unknownThreadMessagesSync = _unknownThread.IT.KB(null, YN.I);
				bool _syncSent = _unknownThreadMessagesSync.FE(-1);
				if (_unknownThread.IT.Count > 0)
				{
					Add(_unknownThread);
					_unknownThread.YQ();
				}
				SyncState = RJK.Completed;
			}
			else
				SyncState = RJK.Failed;
		}

		public MMK LB(BKK I, object Z)
		{
			return LB(I, null, Z);
		}

		public MMK LB(BKK I, DKK Z, object AB)
		{
			SyncState = RJK.Saving;
			// The list is sorted with CompareThreads before the changes are collected and queued
			// into CK.
			base.ListSort(new Comparison<AndroidSmsThread>(CompareThreads));
			CK _sm = new CK(this.I.GZ, new BKK(OnSaveCompleted), I, AB);
			AndroidSmsThread _single;
			AndroidSmsThread[] _smsUnits = base.GetChanges();
			for (int i = 0; i < _smsUnits.Length; i++)
			{
				_single = _smsUnits[i];
				_sm.UF(_single.GZ(Z, AB));
			}
			_sm.FB();
			return _sm;
		}

		/// <summary>
		/// Orders threads by WN, then by WC. If a thread's WN is still DateTime.MinValue, the
		/// latest WN among its messages is written back to it, so the comparison also caches that
		/// value. A thread with no messages keeps MinValue and sorts first. Example: two threads
		/// both at 10:00 with ids 5 and 3 fall back to the id, so id 3 comes first.
		/// </summary>
		private int CompareThreads(AndroidSmsThread I, AndroidSmsThread Z)
		{
			if (I.WN == DateTime.MinValue)
			{
				if (I.IT != null)
				{
					DateTime _dt = DateTime.MinValue;
					foreach (WM _sms in I.IT)
					{
						if (_sms.WN > _dt)
							_dt = _sms.WN;
					}
					I.WN = _dt;
				}
			}
			if (Z.WN == DateTime.MinValue)
			{
				if (Z.IT != null)
				{
					DateTime _dt = DateTime.MinValue;
					foreach (WM _sms in Z.IT)
					{
						if (_sms.WN > _dt)
							_dt = _sms.WN;
					}
					Z.WN = _dt;
				}
			}
			int _result = I.WN.CompareTo(Z.WN);
			if (_result == 0)
			{
				_result = I.WC.CompareTo(Z.WC);
			}
			return _result;
		}

		private void OnSaveCompleted(object I, CKK Z)
		{
			if (Z.IB == AKK.SUCCESS)
				SyncState = RJK.Completed;
		}

		OOH NOH.UD(int I)
		{
			return UD(I);
		}

		public AndroidSmsThread UD(int I)
		{
			// Linear scan that returns the first thread whose WC matches, or null when none does.
			foreach (AndroidSmsThread Z in (IEnumerable<OOH>)this)
			{
				if (Z.WC == I)
					return Z;
			}
			return null;
		}

		OOH NOH.UD(string[] I)
		{
			return UD(I);
		}

		public AndroidSmsThread UD(string[] I)
		{
			foreach (AndroidSmsThread Z in (IEnumerable<OOH>)this)
			{
				// SUK.I decides whether the addresses match, and the first thread that matches is
				// returned.
				if (SUK.I(Z.HO, I))
					return Z;
			}
			return null;
		}

		OOH NOH.JB(int I, string[] Z, DateTime AB)
		{
			SyncState = RJK.None;
			AndroidSmsThread _thread = new AndroidSmsThread(this.I, I, Z, AB);
			Add(_thread);
			return _thread;
		}

		OOH NOH.JB(int I)
		{
			return JB(I, string.Empty, 0, string.Empty, string.Empty, DateTime.Now);
		}

		public AndroidSmsThread JB(int I, string Z, int AB, string BB, string CB, DateTime DB)
		{
			AndroidSmsThread _thread = new AndroidSmsThread(this.I, I, Z, AB, BB, CB, DB);
			Add(_thread);
			return _thread;
		}

		#region storage : properties : extended ( ex )

		public VJK OB
		{
			get { return VJK.SmsThreadSync; }
		}

		public RJK SyncState
		{
			get
			{
				return ny;
			}
			internal set
			{
				ny = value;
			}
		}

		public SJK PB
		{
			get { return SJK.sms; }
		}

		public CPH GN
		{
			get
			{
				return this.I.GZ.XB.GZ;
			}
		}

		#endregion
	}
}
