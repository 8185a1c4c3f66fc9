/*
 * CYH grouping that also exposes a DDI collection of BDI items as HBB.
 */
namespace A
{
	public interface CDI : CYH, AYH, IObjectIdentifiable, IDeviceItem, ISyncItem, IEditableTitle, IRecordTitle
	{
		DDI HBB
		{
			get;
		}
	}
}
