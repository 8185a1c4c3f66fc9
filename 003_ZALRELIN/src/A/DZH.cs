/*
 * Event data holding a name, a value and an EZH state, all fixed at construction.
 */
using System;

namespace A
{
	public class DZH : EventArgs
	{
		private string name;

		private string value;

		private EZH state;

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string Value
		{
			get
			{
				return value;
			}
		}

		public EZH State
		{
			get
			{
				return state;
			}
		}

		public DZH(string name, string value, int state)
		{
			this.name = name;
			this.value = value;
			// The int is cast without a range check, so a value such as 7 gives an EZH with no
			// named member.
			this.state = (EZH)state;
		}
	}
}
