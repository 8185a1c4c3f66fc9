/*
 * Carries one msg outcome to callbacks, mirroring IQResponseEventArgs. Notify is the success
 * state, read from the parsed msgType, and a null element means error. It maps the state to an
 * exception or a Tasks completion argument and reads the body as a chosen MsgBody type.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	public class MsgResponseEventArgs : EventArgs
	{
		private MsgResponsePacket responseIq = null;
		private XmlElement responsePacket = null;
		private MsgResponseType state;
		private object userState;
		public MsgResponseEventArgs(MsgResponseType state, object userState)
		{
			this.state = state;
			this.userState = userState;
		}
		public MsgResponseEventArgs(XmlElement packet, object userState)
		{
			this.responsePacket = packet;
			this.userState = userState;
			if (packet != null)
			{
				responseIq = new MsgResponsePacket(packet, typeof(MsgBody));
				state = responseIq.MsgType;
			}
			else
				state = MsgResponseType.error;
		}
		public T GetBody<T>() where T : MsgBody
		{
			if (responsePacket == null)
				return null;
			// A fresh packet is parsed on each call and the stored one is left as is, so Exception
			// and ToSyncCompletedEventArgs keep using the first parse.
			MsgResponsePacket packet = new MsgResponsePacket(responsePacket, typeof(T));
			return (T)packet.Body;
		}
		public Exception Exception
		{
			get
			{
				// Any state other than notify, timeout, or error with parsed XML, including error
				// with no XML, yields code 0 and text "error".
				if (state != MsgResponseType.notify)
				{
					switch (state)
					{
						case MsgResponseType.error:
							if (responseIq != null)
								return new ResponseErrorException(responseIq.ErrorCode, responseIq.ErrorText);
							break;
						case MsgResponseType.timeout:
							return new IQTimeoutException();
					}
					return new ResponseErrorException(0, "error");
				}
				return null;
			}
		}
		public Tasks.SyncCompletedEventArgs ToSyncCompletedEventArgs(object userState)
		{
			Tasks.SyncState Result = Tasks.SyncState.New;
			switch (State)
			{
				case MsgResponseType.notify:
					Result = Tasks.SyncState.Synchronized;
					break;
				case MsgResponseType.cancelled:
					Result = Tasks.SyncState.Canceled;
					break;
				case MsgResponseType.timeout:
					Result = Tasks.SyncState.Timeout;
					break;
				case MsgResponseType.error:
					Result = Tasks.SyncState.SynchronizeError;
					break;
			}
			int ErrorCode = 0;
			string ErrorText = string.Empty;
			if (responseIq != null)
			{
				ErrorCode = responseIq.ErrorCode;
				ErrorText = responseIq.ErrorText;
			}
			// No sync object is passed and the action is always Unknown; states outside the four
			// above stay SyncState.New.
			return new Tasks.SyncCompletedEventArgs(userState, null, Result, ErrorCode, ErrorText, Tasks.ActionType.Unknown);
		}
		public object UserState
		{
			get
			{
				return userState;
			}
		}
		public MsgResponseType State
		{
			get
			{
				return this.state;
			}
		}
		public MsgResponsePacket ResponsePacket
		{
			get
			{
				return responseIq;
			}
		}
	}
}
