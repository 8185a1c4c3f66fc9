namespace A
{
	/// <summary>
	/// A read-only title.
	/// </summary>
	public interface FXH
	{
		string Title
		{
			get;
		}
	}
}
