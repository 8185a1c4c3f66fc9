using System.Collections.Generic;
using ZALRELIN.Device.BlackBerry.Serialization;
using ZALRELIN.Device;

namespace A
{
	/// <summary>
	/// All contacts of the backup, together with their groups and category.
	/// </summary>
	internal sealed class ContactList : PUB<Contact, PZH>, LZH, HWH, ILoadable, IEditable, ISyncVersioned, ICommittable
	{
		#region Field
		private const string cp = "Contacts.list";
		private ALC cq;
		private int cr;
		#endregion

		#region Constructor
		public ContactList(ALC I)
		{
			cq = I;
		}
		#endregion
		#region Overload
		/// <summary>
		/// Clears the list, then loads contacts and groups from the backup. A missing array is
		/// skipped. Each item is accepted right after it is added, so loading alone leaves no
		/// pending changes.
		/// </summary>
		protected override bool XQ(ITK I, object Z)
		{
			base.ListClear();

			ContactRecord[] ContactRecords = cq.PS.RC.PHB<ContactRecord>();
			if (ContactRecords != null)
			{
				foreach (ContactRecord ContactRecord in ContactRecords)
				{
					Contact Contact = new Contact(cq, ContactRecord);
					base.ListAdd(Contact);
					Contact.AU();
					if (Contact.TB > cr) cr = (int)Contact.TB;
				}
			}

			ContactGroupRecord[] GroupRecords = cq.PS.RC.PHB<ContactGroupRecord>();
			((ContactGroupList)cq.EH).ListClear();
			if (GroupRecords != null)
			{
				foreach (var ele in GroupRecords)
				{
					var Group = new ContactGroup(cq, ele);
					Group.MG = XMC.I(173);
					Group.NG = XMC.I(173);
					cq.EH.Add(Group);
					Group.AU();
				}
			}

			// The category is added on every load, not only the first.
			CAI Cat = new ContactAccount(XMC.I(173), XMC.I(194), DAI.A, true);
			cq.YT.Add(Cat);

			return true;
		}

		protected override bool IR(ITK I, object Z)
		{
			return true;
		}
		#endregion
		#region 重写方法
		/// <summary>
		/// New contacts get ids from a counter that is raised to the highest loaded id on load, so
		/// each new id is above every loaded one.
		/// </summary>
		public new Contact I()
		{
			Contact Contact = new Contact(cq);
			Contact.TB = ++cr;
			base.Add(Contact);
			return Contact;
		}

		PZH LZH.I()
		{
			return this.I();
		}

		public PZH I(string I, string Z, string AB)
		{
			Contact Contact = this.I();
			Contact.OG = I;
			Contact.QG = Z;
			Contact.RG = AB;

			return Contact;
		}

		/// <summary>
		/// Linear search that returns the first contact with the id, or null.
		/// </summary>
		public PZH OD(int I)
		{
			foreach (PZH ele in (IEnumerable<PZH>)this)
			{
				if (((IIntIdentifiable)ele).TB == I)
					return ele;
			}

			return null;
		}

		/// <summary>
		/// Returns the first contact with any phone number that BPK.CB matches against I, or null
		/// if none matches. Every item is assumed to be a Contact.
		/// </summary>
		public PZH CG(string I)
		{
			foreach (PZH ele in (IEnumerable<PZH>)this)
			{
				Contact Contact = ele as Contact;
				foreach (var el in Contact.GH)
				{
					if (BPK.CB(el.WH, I, false))
						return ele;
				}
			}

			return null;
		}

		void LZH.RemoveAt(int I)
		{
			base.RemoveAt(I);
		}

		PZH LZH.get_SN(int I)
		{
			return base[I];
		}
		#endregion
	}
}
