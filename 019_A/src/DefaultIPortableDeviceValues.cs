/*
 * Static IPortableDeviceValues field, shared process-wide and null until assigned.
 */
namespace A {
	internal sealed class DefaultIPortableDeviceValues {
		internal static IPortableDeviceValues Value;
	}
}
