/*
 * Presents a contact group record through the group interfaces: name, note, id, account name and
 * account type read and write the record held in BT. The member count is a separate stored number
 * that nothing here keeps in step with the record. QI finds members by scanning the owner's
 * contacts each time it is read.
 */
namespace A
{

	using ZALRELIN.Device.WinPhone.Serialization;

	internal class WinPhoneContactGroup : KML<ZALRELIN.Device.WinPhone.Serialization.ContactGroupRecord>, BAI, IDeviceItem, IIntIdentifiable, GZH, ISyncItem
	{
		private WinPhoneContactManager owner;
		private int memberCount;

		public WinPhoneContactGroup(WinPhoneContactManager owner)
		{
			this.owner = owner;
		}

		public WinPhoneContactGroup(WinPhoneContactManager owner, ZALRELIN.Device.WinPhone.Serialization.ContactGroupRecord record) : this(owner)
		{
			BT = record;
		}

		public string BE
		{
			get
			{
				return BT.Name;
			}
			set
			{
				BT.Name = value;
			}
		}

		public string RI
		{
			get
			{
				return BT.Note;
			}
			set
			{
				BT.Note = value;
			}
		}

		/// <summary>
		/// Stored on its own; it is not derived from QI, so the two can differ.
		/// </summary>
		public int SI
		{
			get
			{
				return memberCount;
			}
			set
			{
				memberCount = value;
			}
		}

		/// <summary>
		/// Scans every contact of the owner and adds each one once if any of its memberships
		/// carries this group's id. Each read builds a new array and costs contacts times
		/// memberships.
		/// </summary>
		public PZH[] QI
		{
			get
			{
				int groupId = TB;
				System.Collections.Generic.List<PZH> members = new System.Collections.Generic.List<PZH>();
				WinPhoneContact contact;
				System.Collections.Generic.IEnumerator<PZH> contacts = ((System.Collections.Generic.IEnumerable<PZH>)owner.KQ).GetEnumerator();
				try
				{
					while (contacts.MoveNext())
					{
						contact = ZOL.I(contacts.Current);
						HAI membership;
						System.Collections.Generic.IEnumerator<HAI> memberships = ((System.Collections.Generic.IEnumerable<HAI>)contact.EH).GetEnumerator();
						try
						{
							while (memberships.MoveNext())
							{
								membership = memberships.Current;
								if (membership.VH == groupId)
								{
									members.Add((PZH)contact);
									// Stops at the first matching membership so a contact never
									// appears twice in the result.
									break;
								}
							}
						}
						finally
						{
							if (memberships != null)
							{
								memberships.Dispose();
							}
						}
					}
				}
				finally
				{
					if (contacts != null)
					{
						contacts.Dispose();
					}
				}
				return members.ToArray();
			}
		}

		public int TB
		{
			get
			{
				return BT.Id;
			}
			set
			{
				BT.Id = value;
			}
		}

		public string MG
		{
			get
			{
				return BT.AccountName;
			}
			set
			{
				BT.AccountName = value;
			}
		}

		public string NG
		{
			get
			{
				return BT.AccountType;
			}
			set
			{
				BT.AccountType = value;
			}
		}

		/// <summary>
		/// Explicit ISyncItem member that forwards to the inherited AB.
		/// </summary>
		IDeviceTask ISyncItem.AB(ZALRELIN.Device.SyncItemCompletedHandler handler, object state)
		{
			return AB(handler, state);
		}
	}

}
