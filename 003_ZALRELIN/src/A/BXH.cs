namespace A
{
	public enum BXH
	{
		I = -1,
		Z = 0,
		AB = 1,
		BB = 2,
		CB = 3,
		DB = 4,
		EB = 5
	}
}
