namespace A
{
    public class LAC : HTB
    {
        public int I;

	    public string es;

	    public string Z;

        /// <summary>
        /// Format shows the id, the display name and the email.
        /// </summary>
        public override string ToString()
		{
			return string.Format(LFC.I(4865), this.I, this.es, this.Z);
		}
    }
}
