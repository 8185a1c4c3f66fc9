using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Appdata database
    /// </summary>
    internal class NDB
    {
        public MDB[] Appdatas;
    }
}
