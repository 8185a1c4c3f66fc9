/*
 * Holds one attachment row as public fields named after database columns. The parameterless
 * constructor leaves every field at its default, while the text constructor builds a plain-text
 * attachment whose name is the given text.
 */
namespace ZALRELIN.Device.iTunesBackup
{
    using System;
    using System.Reflection;

    internal class DBAttachmentRecord
    {
        [Obfuscation]
        public int id;

        [Obfuscation]
        public string guid;

        [Obfuscation]
        public string name;

        [Obfuscation]
        public string filename;

        [Obfuscation]
        public string mime_type;

        [Obfuscation]
        public long created_date;

        [Obfuscation]
        public long start_date;

        [Obfuscation]
        public int transfer_state;

        [Obfuscation]
        public long total_bytes;

        public DBAttachmentRecord() { }
        public DBAttachmentRecord(string text)
        {
            // The id comes from a Random seeded with a fresh Guid's hash, and the guid field gets
            // a separate new Guid in upper case.
            this.id = new Random(Guid.NewGuid().GetHashCode()).Next();
            this.guid = Guid.NewGuid().ToString().ToUpper();
            this.mime_type = "text/plain";
            this.name = text;
        }
    }
}
