/*
 * Sends a message and applies the device's delivery report. The first GZ sends SN and UN as a chat
 * MsgPacket and marks the message Outbox. OnSendResponse sets Sent or Failed, then calls the
 * caller's callback. GZ(ReceiveSmsMsgBody) refills the fields, moves a message out of the id-0
 * thread, refreshes the thread summary and posts a New notice.
 */
using A;

namespace ZALRELIN.Device.Android.DataItems.Messaging
{
	using System;
	using System.ComponentModel;

	using ZALRELIN.Device;

	using W = System.DateTime;
	using S = ZALRELIN.Device.Android.Protocols.Packets.ReceiveSmsMsgBody;

	partial class WM
	{
		public MMK GZ(HM I, BKK Z)
		{
			ZALRELIN.Device.Android.Protocols.Packets.MsgBody _body = new ZALRELIN.Device.Android.Protocols.Packets.SmsMsgBody(this.SN, this.UN);
			ZALRELIN.Device.Android.Protocols.Packets.MsgPacket _packet = new ZALRELIN.Device.Android.Protocols.Packets.MsgPacket(ZALRELIN.Device.Android.Protocols.Packets.MsgPacketType.chat, _body);
			this.XN = WOH.Outbox;
			MMK _caller = I.FB(_packet, new ZALRELIN.Device.Android.Protocols.Packets.MsgResponseEventHandler(OnSendResponse), Z);
			((NMK)_caller).ZE += new ProgressChangedEventHandler(OnSendProgress);
			return _caller;
		}

		private void OnSendProgress(object I, ProgressChangedEventArgs Z)
		{
			// Any progress value of 25 or more marks the message Queued, and lower values leave
			// its type unchanged.
			if (Z.ProgressPercentage < 100 && Z.ProgressPercentage >= 50)
				this.XN = WOH.Queued;
			else if (Z.ProgressPercentage >= 25)
				this.XN = WOH.Queued;
		}

		internal void GZ(S I)
		{
			if (I.sms != null)
			{
				this.AQ.EB(I.sms, this);
				int _threadId = I.sms.threadid;
				AndroidSmsThread _thread;
				// Only a message in the id-0 thread is moved. It finds or creates the thread for
				// the reported threadid and leaves its old list. It joins the new thread's list
				// unless a message with its WC is already there.
				if (Thread.WC == 0)
				{
					_thread = Thread.GZ.ET.UD(_threadId);
					if (_thread == null)
					{
						_thread = Thread.GZ.ET.JB(_threadId, AQ.AB, I.sms.contactid, I.sms.name, AQ.Z, AQ.od);
					}
					Thread.IT.ListRemove(this);
					if (_thread.IT.UD(WC) == null)
					{
						_thread.IT.Add(this);
					}
					this.I = _thread;
				}
				String _threadName = Thread.IC;
				Thread.DO = Thread.IT != null ? Thread.IT.Count : 0;
				Thread.FO = UN;
				Thread.WN = WN;
				Thread.YQ();
				YQ();
				Thread.GZ.GZ(new LOH(Thread, this, SN, _threadName, UN, YOH.New));
			}
		}

		private void OnSendResponse(object I, ZALRELIN.Device.Android.Protocols.Packets.MsgResponseEventArgs Z)
		{
			if (Z.State == ZALRELIN.Device.Android.Protocols.Packets.MsgResponseType.notify)
			{
				S _body = Z.GetBody<S>();
				this.XN = WOH.Sent;
				GZ(_body);
			}
			else
				this.XN = WOH.Failed;
			BKK _callback = Z.UserState as BKK;
			if (_callback != null)
				_callback(this, Z.ToSyncCompletedEventArgs(A.YN.I));
		}

	}
}
