namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// Calendar serializable data
    /// </summary>
    internal class UDB : HTB
    {
        public int Id;
        public string AccountName;
        public string AccountType;
        public string Name;
    }
}
