using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Calendar database
    /// </summary>
    internal class SDB
    {

        public UDB[] Calendars;
    }
}
