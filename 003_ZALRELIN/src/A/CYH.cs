/*
 * AYH grouping with an object id and an extra string LB.
 */
namespace A
{
	public interface CYH : AYH, IObjectIdentifiable, IDeviceItem, ISyncItem, IEditableTitle, IRecordTitle
	{
		string LB
		{
			get;
		}
	}
}
