namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serial object item for playlist
    /// </summary>
    internal class XEB : WEB
    {
        /// <summary>
        /// media item identifier
        /// </summary>
        public long Id;

        /// <summary>
        /// media item path
        /// </summary>
        public string Path;
    }
}
