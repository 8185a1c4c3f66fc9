/*
 * Device module exposing five values, of types LZH, MZH, NZH, HZH and OZH.
 */
namespace A
{
	public interface FZH : IDeviceModule, ISyncVersioned
	{
		LZH KQ
		{
			get;
		}

		MZH EH
		{
			get;
		}

		NZH YT
		{
			get;
		}

		HZH ZT
		{
			get;
		}

		OZH XF
		{
			get;
		}
	}
}
