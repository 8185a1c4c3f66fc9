/*
 * Uses explicit values, so None stays zero and is the default.
 */
namespace MobileTrans
{
	public enum RecommendType
	{
        None = 0,
        Android = 1,
        iOS = 2,
	}
}
