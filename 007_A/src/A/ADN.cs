/*
 * Callback delegate that receives a BDN by reference, so any changes it makes flow back to the
 * caller.
 */
namespace A
{
	public delegate void ADN(ref BDN pMediaFileInfo);
}
