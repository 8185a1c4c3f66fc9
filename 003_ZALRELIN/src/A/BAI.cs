/*
 * Device item with two settable strings, an int and an array of PZH entries.
 */
namespace A
{
	public interface BAI : IDeviceItem, IIntIdentifiable, GZH, ISyncItem
	{
		string BE
		{
			get;
			set;
		}

		string RI
		{
			get;
			set;
		}

		int SI
		{
			get;
			set;
		}

		PZH[] QI
		{
			get;
		}
	}
}
