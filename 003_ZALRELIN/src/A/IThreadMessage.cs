/*
 * DEI message record that adds an IEI value FBB.
 */
namespace A
{
	public interface IThreadMessage : DEI, IDeviceItem, IIntIdentifiable, ISyncItem
	{
		IEI FBB
		{
			get;
		}
	}
}
