using System.Xml.Serialization;
namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// label database
    /// </summary>
    internal class AEB
    {
        public QEB[] Labels;
    }
}
