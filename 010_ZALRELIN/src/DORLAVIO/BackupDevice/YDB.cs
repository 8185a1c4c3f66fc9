using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Calllog database
    /// </summary>
    internal class YDB
    {
        public ZDB[] Calllog;
    }
}
