using System.Xml.Serialization;


namespace DORLAVIO.BackupDevice
{
    /// <summary>
    /// serialization parent for thumbnail 
    /// </summary>
    internal class REB : HTB
    {
        public byte[] Thumbnail;

		public string ThumbnailPath;
    }
}
