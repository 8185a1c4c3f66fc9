using MobileTrans;

namespace MobileTrans
{
	/// <summary>
	/// None means no error; each other value names the failure cause.
	/// </summary>
	public enum ConversionTaskErrorReason
	{
		None,
		ParamError,
		ConverterError,
		NoEnoughSpace
	}
	
	/// <summary>
	/// Steps of a conversion in run order, with None meaning no step started.
	/// </summary>
	public enum ConversionTaskStep
	{
		None,
		CheckParams,
		InitConverter,
		Conversion,
		AddToItunes,
	}
}
