namespace ZALRELIN.Device
{
	/// <summary>
	/// One data folder of an app.
	/// </summary>
	public interface IAppDataItem
	{
		string Directory { get; }
	}
}
