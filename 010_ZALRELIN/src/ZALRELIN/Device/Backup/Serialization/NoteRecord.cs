/*
 * Holds one note for serialization as a flat DataRecord of text, two timestamps and an Encryption
 * flag, with its attachments nested as NoteAttachmentRecord entries.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    #region NoteRecord
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class NoteRecord : DataRecord
    {
        public int Id;
        public string Title;
        public string Content;
        public string Summary;
        public string Author;
        public DateTime CreateTime;
        public DateTime ModifiedTime;
        public string MimeType;
        public bool Encryption;
        public NoteAttachmentRecord[] Attachments;
    }
    #endregion
}
