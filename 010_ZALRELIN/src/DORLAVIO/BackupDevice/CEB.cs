using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Account database
    /// </summary>
    internal class CEB
    {
        public OEB[] Accounts;
    }
}
