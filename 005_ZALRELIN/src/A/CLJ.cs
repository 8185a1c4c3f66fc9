namespace A
{
	/// <summary>
	/// One scan result: data type, item count, percent and two info strings. Strings start empty,
	/// not null.
	/// </summary>
	public class CLJ
	{
		public RecoverDataType I;


		public int dn;


		public int Z;


		public string dp;


		public string dq;

		public CLJ()
		{
			I = RecoverDataType.DT_NONE;
			dn = 0;
			Z = 0;
			dp = string.Empty;
			dq = string.Empty;
		}
	}
}
