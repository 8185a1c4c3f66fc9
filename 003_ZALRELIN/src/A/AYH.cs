/*
 * Titled, editable grouping with an EYH category, a QXH value and a BYH kind.
 */
namespace A
{
	public interface AYH : IEditableTitle, IRecordTitle
	{
		EYH Category
		{
			get;
		}

		QXH OB
		{
			get;
		}

		BYH Kind
		{
			get;
		}
	}
}
