namespace ZALRELIN.Device.Backup.Serialization
{
	using System;
	using System.Reflection;
	
	/**
	 * {
	 * 		"Threads":
	 * 		[
	 * 			{"Id", "MessageCount", "UnReadCount", "Snippet", "Time", "Numbers":0, "UnreadMessageCount", "ReadMessageCount", "DisplayName", "AllRead", "Paused", "Items":0}
	 * 		]
	 * 
	 * 		"Messages":
	 * 		[
	 * 			{"Id", "Number", "Subject", "Content", "SmsType":0, "Time", "SendState":0, "ContactId", "ThreadId", "Locked":[true|false], "Read":[true|false], "Attachments":0}
	 * 		]
	 * 
	 * 		"Attachments":
	 * 		[
	 * 			{"Id", "FileName", "MimeType", "Path", "FileSize", "ContentUri", "Thumbnail", "Message Id"}
	 * 		]
	 * }
	 */
	
	class MessageContent
	{
		/// <summary>
		/// Messages are stored per thread; each thread holds its own items, and each item holds its
		/// attachments.
		/// </summary>
		[Obfuscation]
		public MsgThreadRecord[] Threads;
	}
	
	class MsgThreadRecord : DataRecord
	{
		[Obfuscation]
		public int		Id;
		[Obfuscation]
		public int		MessageCount;
		/// <summary>
		/// UnReadCount and AllRead both describe the thread's read state and are stored
		/// independently.
		/// </summary>
		[Obfuscation]
		public int		UnReadCount;
		[Obfuscation]
		public bool		AllRead;
		[Obfuscation]
		public string	Snippet;
		[Obfuscation]
		public DateTime	Time;
		[Obfuscation]
		public string[]	Numbers;
		[Obfuscation]
		public string	DisplayName;
		
		[Obfuscation]
		public MsgItemRecord[]	Items;
	}
	
	class MsgItemRecord : DataRecord
	{
		[Obfuscation]
		public int			Id;
		[Obfuscation]
		public string		Number;
		[Obfuscation]
		public string		Subject;
		[Obfuscation]
		public string		Content;
		[Obfuscation]
		public SmsType		SmsType;
		[Obfuscation]
		public DateTime		Time;
		[Obfuscation]
		public SmsSendState	SendState;
		/// <summary>
		/// ContactId is a string here, while other records store contact ids as ints.
		/// </summary>
		[Obfuscation]
		public string		ContactId;
		[Obfuscation]
		public int			ThreadId;
		[Obfuscation]
		public bool			Locked;
		[Obfuscation]
		public bool			Read;
		
		[Obfuscation]
		public MsgAttachmentRecord[]	Attachments;
	}
	
	/// <summary>
	/// Message attachment stored as a file, with its own long Id.
	/// </summary>
	class MsgAttachmentRecord : FileMediaRecord
	{
		[Obfuscation]
		public long	Id;
	}
}
