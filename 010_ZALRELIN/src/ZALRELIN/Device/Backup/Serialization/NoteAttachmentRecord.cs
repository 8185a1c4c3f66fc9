/*
 * Adds an integer Id to the file fields inherited from FileMediaRecord.
 */
using System.Xml.Serialization;
using System.Reflection;

namespace ZALRELIN.Device.Backup.Serialization
{
    [Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    internal class NoteAttachmentRecord : FileMediaRecord
    {
        public int Id;
    }
}
