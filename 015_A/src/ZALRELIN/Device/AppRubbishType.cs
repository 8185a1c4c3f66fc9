namespace ZALRELIN.Device
{
	/// <summary>
	/// The kind of an app's junk that IAppRubbishItem checks for. No file names a kind.
	/// </summary>
	public enum AppRubbishType
	{
	}
}
