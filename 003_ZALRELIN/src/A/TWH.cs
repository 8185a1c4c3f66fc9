/*
 * Event data carrying a UWH target, a VWH status and an integer code, all read-only after
 * construction.
 */
using System;

namespace A
{
	public class TWH : EventArgs
	{
		private UWH target;

		private VWH status;

		private int code;

		public UWH Target
		{
			get
			{
				return target;
			}
		}

		public VWH Status
		{
			get
			{
				return status;
			}
		}

		public int Code
		{
			get
			{
				return code;
			}
		}

		/// <summary>
		/// The code is stored as a raw int; this class gives it no range or meaning.
		/// </summary>
		public TWH(UWH target, VWH status, int code)
		{
			this.target = target;
			this.status = status;
			this.code = code;
		}
	}
}
