namespace A
{
	/// <summary>
	/// A grouping entry with an integer TS and a YBI payload.
	/// </summary>
	public interface INoteFolder : AYH, IIntIdentifiable, IDeviceItem, ISyncItem, IEditableTitle, IRecordTitle
	{
		int TS
		{
			get;
		}

		YBI HBB
		{
			get;
		}
	}
}
