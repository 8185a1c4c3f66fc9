/*
 * Carries one IQ outcome to callbacks. It holds either a bare state with no XML, or a response
 * element parsed into an IQResponsePacket whose type gives the state. It turns that state into
 * exceptions, error details, page flags and the Tasks completion event arguments, and
 * GetResponse<T> re-reads the same element as a caller-chosen response type.
 */
using System.Collections;
using System;
using System.Xml;
using System.Xml.Serialization;

namespace ZALRELIN.Device.Android.Protocols.Packets
{
	public class IQResponseEventArgs : EventArgs
	{
		private IQResponsePacket responseIq = null;
		private XmlElement responsePacket = null;
		private IQResponseType state;
		private object userState;
		private ICollection pageitems;
		public IQResponseEventArgs(IQResponseType state, object userState)
		{
			this.state = state;
			this.userState = userState;
		}
		public IQResponseEventArgs(XmlElement packet, object userState)
		{
			this.responsePacket = packet;
			this.userState = userState;
			if (packet != null)
			{
				// Parsed with the base IQResponse type, which yields state, errors and paging;
				// GetResponse<T> parses again for a derived type.
				responseIq = new IQResponsePacket(packet, typeof(IQResponse));
				state = responseIq.IQType;
			}
			else
				state = IQResponseType.error;
		}
		public T GetResponse<T>() where T : IQResponse
		{
			if (this.responsePacket == null)
				return default(T);
			// Replaces the stored parse, so later ErrorCode, ErrorText and page flags come from
			// the typed parse. Without XML it returns null.
			this.responseIq = new IQResponsePacket(this.responsePacket, typeof(T));
			return (T)responseIq.Response;
		}
		public XmlElement ResponseXml
		{
			get
			{
				return responsePacket;
			}
		}
		public Exception Exception
		{
			get
			{
				// Only response counts as success. An error with parsed XML gives the device's
				// code and text, and timeout gives IQTimeoutException. Any other state, including
				// error with no XML, gives code 0 with text "error".
				if (state != IQResponseType.response)
				{
					switch (state)
					{
						case IQResponseType.error:
							if (responseIq != null)
								return new ResponseErrorException(responseIq.ErrorCode, responseIq.ErrorText);
							break;
						case IQResponseType.timeout:
							return new IQTimeoutException();
					}
					return new ResponseErrorException(0, "error");
				}
				return null;
			}
		}
		public int ErrorCode
		{
			get
			{
				if (responseIq != null)
					return this.responseIq.ErrorCode;
				return 0;
			}
		}
		public string ErrorText
		{
			get
			{
				if (responseIq != null)
					return this.responseIq.ErrorText;
				return string.Empty;
			}
			set
			{
				// Without a parsed packet there is nowhere to keep the text, so the value is
				// dropped.
				if (responseIq != null)
					this.responseIq.ErrorText = value;
			}
		}
		public Tasks.SyncCompletedEventArgs ToSyncCompletedEventArgs(object userState)
		{
			return ToSyncCompletedEventArgs(userState, null);
		}
		public Tasks.SyncCompletedEventArgs ToSyncCompletedEventArgs(object userState, object syncObject)
		{
			// States other than the four below leave the result at SyncState.New. Error details
			// are 0 and empty when there is no parsed packet.
			Tasks.SyncState Result = Tasks.SyncState.New;
			switch (State)
			{
				case IQResponseType.response:
					Result = Tasks.SyncState.Synchronized;
					break;
				case IQResponseType.cancelled:
					Result = Tasks.SyncState.Canceled;
					break;
				case IQResponseType.timeout:
					Result = Tasks.SyncState.Timeout;
					break;
				case IQResponseType.error:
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
			return new Tasks.SyncCompletedEventArgs(userState, syncObject, Result, ErrorCode, ErrorText, Tasks.ActionType.Unknown);
		}
		public Tasks.SyncItemCompletedEventArgs ToSyncItemCompletedEventArgs(object userState, object syncObject, Tasks.ActionType action)
		{
			Tasks.SyncState state = Tasks.SyncState.New;
			switch (State)
			{
				case IQResponseType.response:
					state = Tasks.SyncState.Synchronized;
					break;
				case IQResponseType.cancelled:
					state = Tasks.SyncState.Canceled;
					break;
				case IQResponseType.timeout:
					state = Tasks.SyncState.Timeout;
					break;
				case IQResponseType.error:
					state = Tasks.SyncState.SynchronizeError;
					break;
			}
			int ErrorCode = 0;
			string ErrorText = string.Empty;
			if (responseIq != null)
			{
				ErrorCode = responseIq.ErrorCode;
				ErrorText = responseIq.ErrorText;
			}
			return new Tasks.SyncItemCompletedEventArgs(userState, syncObject, state, ErrorCode, ErrorText, action);
		}
		public object UserState
		{
			get
			{
				return userState;
			}
		}
		public bool IsFirstPage
		{
			get
			{
				// With no parsed response both page flags are true, so a callback treats a bare
				// state as a single, final page.
				if (responseIq != null && this.responseIq.Response != null)
					return responseIq.Response.IsFirstPage;
				return true;
			}
		}
		public bool IsLastPage
		{
			get
			{
				if (responseIq != null && this.responseIq.Response != null)
					return responseIq.Response.IsLastPage;
				return true;
			}
		}
		public IQResponseType State
		{
			get
			{
				return this.state;
			}
			internal set
			{
				this.state = value;
			}
		}
		public IQResponsePacket ResponsePacket
		{
			get
			{
				return responseIq;
			}
		}
		internal ICollection PageItems
		{
			get
			{
				return pageitems;
			}
			set
			{
				pageitems = value;
			}
		}
	}
	public class ResponseErrorException : Exception
	{
		private int errorCode = 0;
		/// <summary>
		/// The error text becomes the exception's Message, and the numeric code is kept separately
		/// in ErrorCode.
		/// </summary>
		public ResponseErrorException(int errorCode, string errorText)
			: base(errorText)
		{
			this.errorCode = errorCode;
		}
		public int ErrorCode
		{
			get
			{
				return errorCode;
			}
		}
	}
	public class IQTimeoutException : Exception
	{
		public IQTimeoutException()
		{
		}
	}
}
