namespace VirtualFS
{
	/// <summary>
	/// Reads the tag attributes of a Windows Media file by name. JEN is the same reader under its
	/// obfuscated name; this gives it the names MediaFileInfo calls.
	/// </summary>
	public class WMMetaDataReader : A.JEN
	{
		public WMMetaDataReader(string fileName) : base(fileName)
		{
		}

		public string GetFieldByName(string name)
		{
			return this.lg(name);
		}

		public byte[] GetBinaryFieldName(string name, out string mimeType)
		{
			return this.Z(name, out mimeType);
		}
	}
}
