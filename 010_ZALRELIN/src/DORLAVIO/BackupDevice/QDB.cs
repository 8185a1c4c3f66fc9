using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Bookmarks database
    /// </summary>
    internal class QDB
    {
        public RDB[] Bookmarks;
    }
}
