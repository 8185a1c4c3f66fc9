namespace A
{
    public class JAC : HTB
	{
		public int I;

		public string eq;

		public int Z;

		public string er;

		public string AB;

		/// <summary>
		/// Format shows the id, the account id and the type text.
		/// </summary>
		public override string ToString()
		{
			return string.Format(LFC.I(4794), this.I, this.Z, this.eq);
		}
	}
}
