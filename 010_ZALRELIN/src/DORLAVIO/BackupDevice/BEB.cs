using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    using ZALRELIN.Device;

    /// <summary>
    /// Group database
    /// </summary>
    internal class BEB
    {
        public PEB[] Groups;
    }
}
