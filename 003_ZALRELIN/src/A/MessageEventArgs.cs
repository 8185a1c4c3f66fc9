/*
 * Event data for one message: its thread, the message itself, an address, text, a detail string
 * and an MEI value. All are set once in the constructor and exposed read-only.
 */
using System;

namespace A
{
	public class MessageEventArgs : EventArgs
	{
		private IMessageThread conversation;

		private IThreadMessage message;

		private string address;

		private string text;

		private string detail;

		private MEI info;

		public IMessageThread Conversation
		{
			get
			{
				return conversation;
			}
		}

		public IThreadMessage Message
		{
			get
			{
				return message;
			}
		}

		public string Address
		{
			get
			{
				return address;
			}
		}

		public string Text
		{
			get
			{
				return text;
			}
		}

		public string Detail
		{
			get
			{
				return detail;
			}
		}

		public MEI Info
		{
			get
			{
				return info;
			}
		}

		/// <summary>
		/// Arguments are stored as given without checks, so a null reaches its property unchanged.
		/// </summary>
		public MessageEventArgs(IMessageThread conversation, IThreadMessage message, string address, string text, string detail, MEI info)
		{
			this.conversation = conversation;
			this.message = message;
			this.address = address;
			this.text = text;
			this.detail = detail;
			this.info = info;
		}
	}
}
