namespace VirtualFS
{
	/// <summary>
	/// Reads the tag attributes of a Windows Media file by name. WindowsMediaTags is the same reader; this
	/// gives it the names MediaFileInfo calls.
	/// </summary>
	public class WMMetaDataReader : A.WindowsMediaTags
	{
		public WMMetaDataReader(string fileName) : base(fileName)
		{
		}

		public string GetFieldByName(string name)
		{
			return this.GetString(name);
		}

		public byte[] GetBinaryFieldName(string name, out string mimeType)
		{
			return this.GetBinary(name, out mimeType);
		}
	}
}
