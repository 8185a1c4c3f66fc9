/*
 * List kinds used by AWH entries; the values 2 and 4 have no member.
 */
namespace A
{
	public enum CWH
	{
		Normal = 0,
		Favorites = 1,
		ReadingList = 3,
		FrequentlyVisitedSites = 5
	}
}
