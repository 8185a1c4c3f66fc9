namespace A
{
	public interface IWipeDevice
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

		IWipeManager BB
		{
			get;
		}

		IScanManager CB
		{
			get;
		}
	}
}
