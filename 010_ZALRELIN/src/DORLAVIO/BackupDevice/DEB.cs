/*
 * Wraps the array of contact records that make up the contacts database.
 */
using System.Xml.Serialization;
using System.Drawing.Imaging;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Contacts database
    /// </summary>
    internal class DEB
    {
        public NEB[] Contacts;
    }
}
