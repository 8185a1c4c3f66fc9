/*
 * Read-only contract: three strings, a long, a BBI value, two flags, two DateTime values and an
 * NJL value.
 */
using System;

namespace A
{
	public interface ABI
	{
		string I
		{
			get;
		}

		string Z
		{
			get;
		}

		long AB
		{
			get;
		}

		BBI BB
		{
			get;
		}

		bool EB
		{
			get;
		}

		DateTime CB
		{
			get;
		}

		DateTime DB
		{
			get;
		}

		string FB
		{
			get;
		}

		bool GB
		{
			get;
		}

		NJL HB
		{
			get;
		}
	}
}
