/*
 * Tells a bookmark entry (0) from a folder entry (1).
 */
namespace A
{
	public enum BWH
	{
		Bookmark = 0,
		Folder = 1
	}
}
