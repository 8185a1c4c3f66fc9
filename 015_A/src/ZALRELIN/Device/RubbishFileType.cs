namespace ZALRELIN.Device
{
	/// <summary>
	/// The kind of junk file that IRubbishFileScanner scans for and that IRubbishFile reports. No file names a kind.
	/// </summary>
	public enum RubbishFileType
	{
	}
}
