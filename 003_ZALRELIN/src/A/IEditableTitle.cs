namespace A
{
	/// <summary>
	/// Redeclares Title with a setter over the read-only IRecordTitle.Title.
	/// </summary>
	public interface IEditableTitle : IRecordTitle
	{
		new string Title
		{
			get;
			set;
		}
	}
}
