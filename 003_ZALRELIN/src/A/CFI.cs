/*
 * Device module with format support, exposing a DFI collection as RX.
 */
namespace A
{
	public interface CFI : IDeviceModule, IFormatSupport
	{
		DFI RX
		{
			get;
		}
	}
}
