namespace ZALRELIN.Device
{
	/// <summary>
	/// An app with its data folders.
	/// </summary>
	public interface IAppDataAppItem
	{
		IAppDataItemList Appdatas { get; }
	}
}
