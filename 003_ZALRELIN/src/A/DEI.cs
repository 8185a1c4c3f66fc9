/*
 * Editable message record with four strings, a GEI message type, a DateTime, a KEI value, two
 * flags and a read-only int SP.
 */
using System;

namespace A
{
	public interface DEI : IDeviceItem, IIntIdentifiable, ISyncItem
	{
		string JP
		{
			get;
			set;
		}

		string LP
		{
			get;
			set;
		}

		string MP
		{
			get;
			set;
		}

		GEI NP
		{
			get;
			set;
		}

		DateTime OP
		{
			get;
			set;
		}

		KEI PP
		{
			get;
			set;
		}

		string RP
		{
			get;
			set;
		}

		int SP
		{
			get;
		}

		bool TP
		{
			get;
			set;
		}

		bool UP
		{
			get;
			set;
		}
	}
}
