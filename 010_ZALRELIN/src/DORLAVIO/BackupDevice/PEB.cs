using System.Xml.Serialization;
namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serial object for group
    /// </summary>
    internal class PEB : HTB
    {
        public int Id;
        public string Name;
        public string Note;
        public string AccountName;
        public string AccountType;
    }
}
