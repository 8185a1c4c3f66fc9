namespace A
{
	/// <summary>
	/// A grouping entry with an integer TS and a INoteCollection payload.
	/// </summary>
	public interface INoteFolder : AYH, IIntIdentifiable, IDeviceItem, ISyncItem, IEditableTitle, IRecordTitle
	{
		int TS
		{
			get;
		}

		INoteCollection HBB
		{
			get;
		}
	}
}
