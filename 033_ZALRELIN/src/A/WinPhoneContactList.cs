namespace A
{

	using ZALRELIN.Device.WinPhone.Serialization;

	internal class WinPhoneContactList : PUB<WinPhoneContact, PZH>, LZH
	{
		private const string ContactsListName = "Contacts.list";
		private WinPhoneContactManager owner;
		private int lastId;

		public WinPhoneContactList(WinPhoneContactManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// A failed read is written to the console, empties the list and reports failure.
		/// </summary>
		protected override bool XQ(ITK source, object state)
		{
			// Cleared first, so a reload replaces the list rather than adding to it.
			base.ListClear();
			try
			{
				// With no value in UC nothing is read, yet the method still sets the state below
				// and returns true with an empty list.
				if (!string.IsNullOrEmpty(owner.PS.UC))
				{
					ZALRELIN.Device.WinPhone.Serialization.ContactRecord[] records = owner.PS.VC.LoadContent<ZALRELIN.Device.WinPhone.Serialization.ContactRecord>();
					if (records != null)
					{
						ZALRELIN.Device.WinPhone.Serialization.ContactRecord record;
						ZALRELIN.Device.WinPhone.Serialization.ContactRecord[] items = records;
						int index = 0;
						while (index < (int)APL.I(items))
						{
							record = items[index];
							WinPhoneContact contact = new WinPhoneContact(owner, record);
							base.ListAdd(contact);
							contact.AU();
							if (((IIntIdentifiable)contact).TB > lastId)
							{
								lastId = ((IIntIdentifiable)contact).TB;
							}
							index++;
						}
					}
				}
			}
			catch (Exception ex)
			{
				System.Console.WriteLine(BPL.I(EOL.I(393), ex));
				base.ListClear();
				return false;
			}
			((OUB<WinPhoneContact, PZH>)this).I = (ZGK)2;
			return true;
		}

		protected override bool IR(ITK source, object state)
		{
			return true;
		}

		/// <summary>
		/// Ids come from a per-instance counter starting at 1 that is raised to the highest id of
		/// the loaded records.
		/// </summary>
		public WinPhoneContact I()
		{
			WinPhoneContact contact = new WinPhoneContact(owner);
			contact.TB = lastId = lastId + 1;
			base.Add(contact);
			return contact;
		}

		PZH LZH.I()
		{
			return I();
		}

		/// <summary>
		/// Creates a contact with the next id and fills OG, QG and RG in that order.
		/// </summary>
		public PZH I(string firstValue, string secondValue, string thirdValue)
		{
			WinPhoneContact contact = this.I();
			contact.OG = firstValue;
			contact.QG = secondValue;
			contact.RG = thirdValue;
			return contact;
		}

		/// <summary>
		/// Returns the first contact whose id equals id, or null.
		/// </summary>
		public PZH OD(int id)
		{
			PZH contact;
			System.Collections.Generic.IEnumerator<PZH> enumerator = ((System.Collections.Generic.IEnumerable<PZH>)this).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					contact = enumerator.Current;
					if (((IIntIdentifiable)contact).TB == id)
					{
						return contact;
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
		/// Returns the first contact that has any phone whose WH value BPK.CB matches number with
		/// false as the third argument, or null when none does.
		/// </summary>
		public PZH CG(string number)
		{
			WinPhoneContact contact;
			System.Collections.Generic.IEnumerator<PZH> enumerator = ((System.Collections.Generic.IEnumerable<PZH>)this).GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					contact = ZOL.I(enumerator.Current);
					IAI phone;
					System.Collections.Generic.IEnumerator<IAI> phones = ((System.Collections.Generic.IEnumerable<IAI>)contact.GH).GetEnumerator();
					try
					{
						while (phones.MoveNext())
						{
							phone = phones.Current;
							if (BPK.CB(phone.WH, number, false))
							{
								return contact;
							}
						}
					}
					finally
					{
						if (phones != null)
						{
							phones.Dispose();
						}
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
		/// Clears the bit with value 2 from the base value, since -3 is the complement of 2.
		/// Example: a base value of 7 becomes 5.
		/// </summary>
		public override AHK CB
		{
			get
			{
				return base.CB & unchecked((AHK)(-3));
			}
		}

		void LZH.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		PZH LZH.get_SN(int index)
		{
			return base[index];
		}
	}

}
