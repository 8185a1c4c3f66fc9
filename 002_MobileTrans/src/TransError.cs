/*
 * Lists conversion task steps in order, with None first as the default.
 */
using MobileTrans;

namespace MobileTrans
{
	public enum ConversionTaskStep
	{
		None,
		CheckParams,
		InitConverter,
		Conversion,
		AddToItunes,
	}
}
