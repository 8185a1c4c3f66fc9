/*
 * Keeps the accounts of a contact manager in a list of CAI. Loading and saving report success
 * without reading or writing anything, so accounts enter only through I, which appends a new empty
 * account.
 */
namespace A
{

	internal class WinPhoneContactAccountList : NUB<CAI>, NZH
	{
		private const string AccountsListName = "Accounts.list";
		private WinPhoneContactManager owner;

		internal WinPhoneContactAccountList(WinPhoneContactManager owner)
		{
			this.owner = owner;
		}

		/// <summary>
		/// Returns true without loading, so the list keeps only accounts added through I.
		/// </summary>
		protected override bool XQ(ITK source, object state)
		{
			return true;
		}

		protected override bool IR(ITK source, object state)
		{
			return true;
		}

		public WinPhoneContactAccount I()
		{
			WinPhoneContactAccount account = new WinPhoneContactAccount();
			((System.Collections.Generic.List<CAI>)this).Add((CAI)account);
			return account;
		}

		CAI NZH.I()
		{
			return I();
		}

		/// <summary>
		/// Adds a new account and sets only its name.
		/// </summary>
		public CAI I(string name)
		{
			WinPhoneContactAccount account = this.I();
			account.BE = name;
			return account;
		}

		/// <summary>
		/// Compares names ignoring case and returns the first match, or null when none matches.
		/// </summary>
		public CAI OD(string name)
		{
			CAI account;
            using (System.Collections.Generic.List<CAI>.Enumerator enumerator = ((System.Collections.Generic.List<CAI>)this).GetEnumerator())
			{
                while (enumerator.MoveNext())
				{
					account = enumerator.Current;
					if (string.Compare(account.BE, name, true) == 0)
					{
						return account;
					}
				}
			}
			return null;
		}

		void NZH.RemoveAt(int index)
		{
			((System.Collections.Generic.List<CAI>)this).RemoveAt(index);
		}

		CAI NZH.get_SN(int index)
		{
			return ((System.Collections.Generic.List<CAI>)this)[index];
		}
	}

}
