namespace A
{
	public interface UPC
	{
		CBI I
		{
			get;
			set;
		}

		OWH Z
		{
			get;
		}

		QVD AB
		{
			get;
		}

		VPC BB
		{
			get;
		}

		WPC CB
		{
			get;
		}
	}
}
