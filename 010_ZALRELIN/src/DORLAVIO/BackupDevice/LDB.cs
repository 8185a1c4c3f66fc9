/*
 * A key string paired with a value string; application records keep an array of these as their
 * permissions.
 */
using System.Xml.Serialization;
namespace DORLAVIO.BackupDevice
{
    internal class LDB
    {
        public string Key;
        public string Value;
    }
}
