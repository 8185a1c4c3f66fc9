/*
 * Models text messaging. A manager exposes conversations, a flat message collection, an unread
 * count and a MessageReceived event. Conversations are identified by id or address list, load
 * their messages through Load and can send directly. Each message carries addressing, body, box,
 * read and lock state, plus an attachment collection whose items are device files.
 */
using A;
using System;
using System.Collections;
using ZALRELIN.Device;

namespace MobileDevice
{
	public interface IMessageManager
	{
		IConversationCollection Conversations { get; }

		IMessageCollection Messages { get; }

		/// <summary>
		/// Returns the created IMessage and also passes back an MMK through the out parameter, so
		/// callers get both the message object and the call's result.
		/// </summary>
		IMessage Send(string address, string body, MessageType type, BKK callback, out MMK result);

		MessageOperations SupportedOperations { get; }

		int UnreadCount { get; }

		event MessageEventHandler MessageReceived;
	}

	public delegate void MessageEventHandler(object sender, LOH e);

	public interface IConversationCollection : ICollection, WJK, IEnumerable, UJK, QJK, TJK
	{
		IConversation Add(int id);

		IConversation Add(int id, string[] addresses, DateTime date);

		IConversation Find(int id);

		/// <summary>
		/// Lookup by the full address array, the counterpart of Add(int, string[], DateTime).
		/// </summary>
		IConversation Find(string[] addresses);

		void Clear();

		bool Remove(IConversation conversation);

		void RemoveAt(int index);

		IConversation this[int index] { get; }
	}

	public interface IConversation : XVD, ANH, YJK
	{
		MMK Load(BKK callback, object state);

		IMessage Send(string address, string body, MessageType type, BKK callback, out MMK result);

		int Id { get; }

		int MessageCount { get; }

		bool HasUnread { get; }

		string DisplayName { get; }

		DateTime Date { get; }

		string[] Addresses { get; }

		string Snippet { get; }

		ConversationParticipant[] Participants { get; }

		IMessageCollection Messages { get; }
	}

	/// <summary>
	/// Because this is a struct, assigning or returning it copies all three fields, and a default
	/// instance has null strings and an Id of 0.
	/// </summary>
	public struct ConversationParticipant
	{
		public string Address;
		public int Id;
		public string Name;
	}

	public interface IMessageCollection : ICollection, WJK, IEnumerable, UJK, QJK, TJK
	{
		IMessage Add(MessageType type, string address, string body);

		IMessage Find(int id);

		void Clear();

		bool Remove(IMessage message);

		void RemoveAt(int index);

		IMessage this[int index] { get; }
	}

	public interface IMessageInfo : XVD, ANH, YJK
	{
		string Address { get; set; }

		string Body { get; set; }

		string Subject { get; set; }

		MessageType Type { get; set; }

		DateTime Date { get; set; }

		MessageBox Box { get; set; }

		string ServiceCenter { get; set; }

		int Id { get; }

		bool IsRead { get; set; }

		bool IsLocked { get; set; }
	}

	public interface IMessage : IMessageInfo, XVD, ANH, YJK
	{
		IMessageAttachmentCollection Attachments { get; }
	}

	public interface IMessageAttachmentCollection : ICollection, WJK, IEnumerable, UJK, QJK, TJK
	{
		IMessageAttachment Add(string path, string name, string contentType, MediaType mediaType);

		IMessageAttachment Find(object key);

		void Clear();

		bool Remove(IMessageAttachment attachment);

		void RemoveAt(int index);

		IMessageAttachment this[int index] { get; }
	}

	/// <summary>
	/// Unknown is -1, so default(MessageType) is SMS rather than Unknown.
	/// </summary>
	public enum MessageType
	{
		SMS = 0,
		MMS = 1,
		iMessage = 2,
		Unknown = -1
	}

	public enum MessageBox
	{
		None = 0,
		InBox = 1,
		Sent = 2,
		Draft = 3,
		Pending = 4,
		Fail = 5,
		Sending = 6
	}

	/// <summary>
	/// Values start at 2; for example, Send | MarkAsRead is 40.
	/// </summary>
	[Flags]
	public enum MessageOperations
	{
		None = 0,
		Delete = 2,
		Export = 4,
		Send = 8,
		Import = 16,
		MarkAsRead = 32
	}
}
