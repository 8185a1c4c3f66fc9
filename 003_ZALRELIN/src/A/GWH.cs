/*
 * Callbacks that take a device item with a JWH or IWH argument, plus a removal call.
 */
namespace A
{
	public interface GWH
	{
		void ListRemove(IDeviceItem item);

		void OZ(IDeviceItem I, JWH Z);

		void PZ(IDeviceItem I, JWH Z);

		void QZ(IDeviceItem I, IWH Z);

		void RZ(IDeviceItem I, IWH Z);
	}
}
