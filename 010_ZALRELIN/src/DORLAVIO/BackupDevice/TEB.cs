namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serial object for items
    /// </summary>
    internal class TEB : SEB
    {
        public string FileName;
        public string Extension;
        public string Path;
        public string MimeType;
    }
}
