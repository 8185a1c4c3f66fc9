namespace A
{
	/// <summary>
	/// Redeclares Title with a setter over the read-only FXH.Title.
	/// </summary>
	public interface IEditableTitle : FXH
	{
		new string Title
		{
			get;
			set;
		}
	}
}
