namespace A
{
	/// <summary>
	/// A media group contract exposing its DDI item collection.
	/// </summary>
	public interface CDI : CYH, AYH, IObjectIdentifiable, IDeviceItem, GHK, IEditableTitle, IRecordTitle
	{
		DDI HBB
		{
			get;
		}
	}
}
