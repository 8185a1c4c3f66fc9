/*
 * Device module exposing a GYH application collection and a flag EC.
 */
namespace A
{
	public interface FYH : IDeviceModule, IFormatSupport
	{
		GYH MS
		{
			get;
		}

		bool EC
		{
			get;
		}
	}
}
