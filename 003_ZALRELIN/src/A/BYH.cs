/*
 * Kind values for AYH groupings; no member has the value 3.
 */
namespace A
{
	public enum BYH
	{
		Normal = 0,
		Smart = 1,
		Preset = 2,
		Auto = 4
	}
}
