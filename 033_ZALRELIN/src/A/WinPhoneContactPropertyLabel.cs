/*
 * Holds one property label: an id, an internal name (AJ), a display name (BE), a kind and flags,
 * all fixed at construction since no member sets them.
 */
namespace A
{
	internal class WinPhoneContactPropertyLabel : IZH
	{
		private int id;
		private string name;
		private string displayName;
		private KZH kind;
		private JZH flags;

		public WinPhoneContactPropertyLabel(int id, string name, string displayName, KZH kind, JZH flags)
		{
			this.id = id;
			this.name = name;
			this.displayName = displayName;
			this.kind = kind;
			this.flags = flags;
		}

		/// <summary>
		/// Returns the display name, not the internal name AJ.
		/// </summary>
		public override string ToString()
		{
			return displayName;
		}

		public int TB
		{
			get
			{
				return id;
			}
		}

		public string BE
		{
			get
			{
				return displayName;
			}
		}

		public string AJ
		{
			get
			{
				return name;
			}
		}

		public KZH BJ
		{
			get
			{
				return kind;
			}
		}

		public JZH VI
		{
			get
			{
				return flags;
			}
		}
	}

}
