using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Events database
    /// </summary>
    internal class TDB
    {
        public XDB[] Events;
    }
}
