namespace A
{

	using ZALRELIN.Device.WinPhone.Serialization;

	internal class WinPhoneContactGroupList : PUB<WinPhoneContactGroup, BAI>, MZH
	{
		private WinPhoneContactManager owner;
		/// <summary>
		/// Highest id handed out or loaded; it only grows, so ids of removed groups are not handed
		/// out again.
		/// </summary>
		private int lastId;

		public WinPhoneContactGroupList(WinPhoneContactManager owner)
		{
			this.owner = owner;
		}

		protected override bool XQ(ITK source, object state)
		{
			// With no records the list is left as it is and loading still reports success.
			ZALRELIN.Device.WinPhone.Serialization.ContactGroupRecord[] records = CPL.I;
			if (records != null)
			{
				ZALRELIN.Device.WinPhone.Serialization.ContactGroupRecord record;
				ZALRELIN.Device.WinPhone.Serialization.ContactGroupRecord[] items = records;
				int index = 0;
				while (index < (int)DPL.I(items))
				{
					record = items[index];
					WinPhoneContactGroup group = new WinPhoneContactGroup(owner, record);
					base.ListAdd(group);
					group.AU();
					if (group.TB > lastId)
					{
						lastId = group.TB;
					}
					index++;
				}
			}
			return true;
		}

		protected override bool IR(ITK source, object state)
		{
			return true;
		}

		/// <summary>
		/// The first group created gets id 1. The counter continues past ids of loaded groups.
		/// </summary>
		public BAI I()
		{
			WinPhoneContactGroup group = new WinPhoneContactGroup(owner);
			group.TB = lastId = lastId + 1;
			base.Add(group);
			return group;
		}

		/// <summary>
		/// Creates a group with the next id, then sets its name.
		/// </summary>
		public BAI I(string name)
		{
			BAI group = this.I();
			group.BE = name;
			return group;
		}

		/// <summary>
		/// Returns the first group whose id equals id, or null.
		/// </summary>
		public BAI OD(int id)
		{
			BAI group;
			System.Collections.Generic.IEnumerator<BAI> enumerator = ((System.Collections.Generic.IEnumerable<BAI>)this).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					group = enumerator.Current;
					if (((IIntIdentifiable)group).TB == id)
					{
						return group;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the first group whose name POL.I matches against name, or null.
		/// </summary>
		public BAI OD(string name)
		{
			BAI group;
			System.Collections.Generic.IEnumerator<BAI> enumerator = ((System.Collections.Generic.IEnumerable<BAI>)this).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					group = enumerator.Current;
					if (POL.I(group.BE, name))
					{
						return group;
					}
				}
			}
			finally
			{
				if (enumerator != null)
				{
					enumerator.Dispose();
				}
			}
			return null;
		}

		void MZH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		BAI MZH.get_SN(int index)
		{
			return base[index];
		}
	}

}
