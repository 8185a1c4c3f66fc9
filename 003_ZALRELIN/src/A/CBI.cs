/*
 * Disposable aggregate that exposes device modules and settings through read-only properties.
 * These include the media, call-log, notes and installed-application modules, and Z returns a
 * Bitmap.
 */
using System;
using System.Drawing;

namespace A
{
	public interface CBI : IDisposable
	{
		QVD FC
		{
			get;
		}

		/// <summary>
		/// DB is an IBI value, and IBI members are single bits, so several may be combined in one
		/// value.
		/// </summary>
		IBI DB
		{
			get;
		}

		OWH SC
		{
			get;
		}

		EWH ZB
		{
			get;
		}

		TDI GB
		{
			get;
		}

		PEI AC
		{
			get;
		}

		bool I
		{
			get;
		}

		VEI CC
		{
			get;
		}

		RAI RC
		{
			get;
		}

		FZH EC
		{
			get;
		}

		WDI KB
		{
			get;
		}

		LDI LB
		{
			get;
		}

		IMediaModule MB
		{
			get;
		}

		ADI NB
		{
			get;
		}

		FYH IB
		{
			get;
		}

		UXH OB
		{
			get;
		}

		ICallLogModule QB
		{
			get;
		}

		MYH PB
		{
			get;
		}

		YVH SB
		{
			get;
		}

		INotesModule TB
		{
			get;
		}

		WCI RB
		{
			get;
		}

		YEI UB
		{
			get;
		}

		CFI VB
		{
			get;
		}

		QCI WB
		{
			get;
		}

		SVH XB
		{
			get;
		}

		Bitmap Z();
	}
}
