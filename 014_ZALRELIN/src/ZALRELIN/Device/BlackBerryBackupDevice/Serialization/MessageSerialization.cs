/*
 * Declares the stored shape of text messages: a content wrapper of threads. Each thread carries
 * its summary fields and its messages inline, and each message carries attachments that reuse the
 * file-media record shape.
 */
using System;
using System.Xml.Serialization;

using ZALRELIN.Common;

namespace ZALRELIN.Device.BlackBerryBackupDevice.Serialization
{
	#region MessageContent

	internal class MessageContent {
		
        public MsgThreadRecord[] Threads;
	}

    internal class MsgThreadRecord : DataRecord {
		
        public int Id;
		
		/// <summary>
		/// These counts are stored as given; this code does not derive them from Items.
		/// </summary>
		public int MessageCount;

		public int UnReadCount;

		public bool AllRead;
		
        public string Snippet;
        
        public DateTime Time;
        
		public string[] Numbers;
		
        public string DisplayName;

        public MsgItemRecord[] Items;
	}
	
    internal class MsgItemRecord : DataRecord {
		
        public int Id;
		
        public string Content;
		
        public string Number;
        
        public SmsType SmsType;

        public DateTime Time;

        public SmsSendState SendState;

		public string ContactId;
		
        public int ThreadId;

		public bool Locked;
		
		public bool Read;
		
		/// <summary>
		/// Each attachment inherits file name, path, MIME type and thumbnail from FileMediaRecord.
		/// </summary>
		public SmsAttachmentRecord[] Attachments;

	}
	
	internal class SmsAttachmentRecord : FileMediaRecord {
		public long Id;
			
		public string Type;

	}

	#endregion
}
