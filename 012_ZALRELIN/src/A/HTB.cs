/*
 * Base value whose Clone returns a shallow MemberwiseClone copy.
 */
using System;

namespace A
{
	public class HTB : ICloneable
	{
		public HTB()
		{
		}

		public virtual object Clone()
		{
			return MemberwiseClone();
		}
	}
}
