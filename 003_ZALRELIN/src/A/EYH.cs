/*
 * Category values 0 to 10 used by AYH groupings, with None at 0.
 */
namespace A
{
	public enum EYH
	{
		None = 0,
		Library = 1,
		Camera = 2,
		Download = 3,
		Virtual = 4,
		MyStream = 5,
		SharedStream = 6,
		CloudCamera = 7,
		RecentlyDeleted = 8,
		Local = 9,
		iCloud = 10
	}
}
