/*
 * A serialized file record extended with a directory; the appdata database holds an array of
 * these.
 */
using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    internal class MDB : TEB
    {
        public string Directory;
    }
}
