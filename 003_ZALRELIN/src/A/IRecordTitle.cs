/*
 * Read-only Title shared by titled items; IEditableTitle adds a setter.
 */
namespace A
{
	public interface IRecordTitle
	{
		string Title
		{
			get;
		}
	}
}
