/*
 * Holds one storage area's kind, name, capacity, used and free amounts. FB resets all five
 * together, clamping capacity and used to zero or more and deriving free as their difference.
 */
using System;

namespace BlackBerryBackupDevice
{
	class VMC : WEI
	{
		long capacity;
		long used;
		long free;
		PXH kind;
		string name = string.Empty;

		public VMC(PXH kind, string name)
		{
			this.kind = kind;
			this.name = name;
		}

		public void FB(PXH kind, long capacity, long used, string name)
		{
			this.kind = kind;
			this.capacity = Math.Max(0L, capacity);
			this.used = Math.Max(0L, used);
			// Free is not clamped: capacity 100 with used 150 gives free -50.
			this.free = this.capacity - this.used;
			this.name = name;
		}

		public long I
		{
			get
			{
				return this.capacity;
			}
			set
			{
				this.capacity = value;
			}
		}

		public long Z
		{
			get
			{
				return this.used;
			}
			set
			{
				this.used = value;
			}
		}

		public long AB
		{
			get
			{
				return this.free;
			}
			set
			{
				this.free = value;
			}
		}

		public PXH BB
		{
			get
			{
				return this.kind;
			}
		}

		public string CB
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = value;
			}
		}

		public bool EB
		{
			get
			{
				return false;
			}
		}
	}
}
