using System;

namespace A
{
	/// <summary>
	/// A call-log entry with a direction or result (CallKind) and a duration.
	/// </summary>
	public interface AZH : IDeviceItem, IWritableIntIdentifiable, ISyncItem
	{
		string JP
		{
			get;
		}

		DateTime OP
		{
			get;
		}

		TimeSpan PM
		{
			get;
		}

		CallKind WT
		{
			get;
		}

		int RP
		{
			get;
		}

		bool UP
		{
			get;
		}

		string JE
		{
			get;
		}

		string XT
		{
			get;
		}
	}
}
