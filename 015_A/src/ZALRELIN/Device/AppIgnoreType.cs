namespace ZALRELIN.Device
{
	/// <summary>
	/// The ignore setting of a junk file (IRubbishFile) or a junk list (IRubbishFileList). No file names a setting.
	/// </summary>
	public enum AppIgnoreType
	{
	}
}
