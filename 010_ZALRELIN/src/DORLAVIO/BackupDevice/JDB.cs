using System.Xml.Serialization;

namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Appliactions database
    /// </summary>
    internal class JDB
    {
        /// <summary>
        /// Empty when the file holds no applications.
        /// </summary>
        public KDB[] Applications;
    }
}
