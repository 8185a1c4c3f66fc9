namespace ZALRELIN.Device
{
	/// <summary>
	/// The data folders of an app.
	/// </summary>
	public interface IAppDataItemList
	{
	}
}
