namespace A
{
    public class KAC
    {
	    public int I;

	    public int Z;
	}
}
