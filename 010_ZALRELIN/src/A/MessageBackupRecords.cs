/*
 * Plain record types for an SMS backup tree: a ZEB root holds AFB threads, each thread holds BFB
 * messages, and each message holds DFB attachments. MessageThreadList reads and writes a ZEB root
 * and rebuilds its wrappers from these fields.
 */
using System;
 
namespace A
{
    #region Sms
 
    internal class ZEB
    {
        public ZEB() { }
 
        public AFB[] Threads;
    }
 
    internal class AFB : HTB
    {
        public AFB() { }
 
        public int Id;
        public int MessageCount;
        public int UnReadCount;
        public bool AllRead;
        public string Snippet;
        public DateTime Time;
        public string[] Numbers;
        public string DisplayName;
 
        public BFB[] Items;
    }
 
    internal class BFB : HTB
    {
        public BFB() { }
 
        public int Id;
 
        public string Number;
        public string Subject;
        public string Content;
        public GEI SmsType;
        public DateTime Time;
        public KEI SendState;
        public string ContactId;
        /// <summary>
        /// A new ThreadMessage fills this from its thread's TB, while a loaded record keeps its
        /// stored value.
        /// </summary>
        public int ThreadId;
        public bool Locked;
        public bool Read;
 
        public string MimeType;
        public byte[] Payload;
        public DFB[] Attachments;
    }
 
    internal class DFB : TEB
    {
        public DFB() { }
 
        public long Id;
    }
    #endregion
}
