/*
 * Marks an AWH entry as normal (0) or preset (1).
 */
namespace A
{
	public enum DWH
	{
		Normal = 0,
		Preset = 1
	}
}
