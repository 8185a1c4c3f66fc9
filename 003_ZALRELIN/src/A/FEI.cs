/*
 * Thread message that also exposes a string NB and raw bytes CX.
 */
namespace A
{
	public interface FEI : IThreadMessage, DEI, IDeviceItem, IIntIdentifiable, ISyncItem
	{
		string NB
		{
			get;
		}

		byte[] CX
		{
			get;
		}
	}
}
