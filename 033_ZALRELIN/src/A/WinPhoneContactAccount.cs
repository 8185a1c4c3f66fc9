/*
 * Holds one contact account: a name, a type, a DAI value, an enabled flag and a separate integer
 * exposed as NHB.
 */
namespace A
{

	internal class WinPhoneContactAccount : CAI, HHK
	{
		protected string I;
		protected string Z;
		protected int ar;
		protected DAI at;
		protected bool au;

		public WinPhoneContactAccount()
		{
		}

		public WinPhoneContactAccount(string name, string type, DAI kind, bool enabled)
		{
			this.I = name;
			this.Z = type;
			at = kind;
			au = enabled;
		}

		/// <summary>
		/// Copies name, type, DAI value and enabled flag from the account GPL.I returns for source;
		/// NHB is not copied, and a null result leaves this account unchanged.
		/// </summary>
		public void ND(object source)
		{
			CAI account = GPL.I(source);
			if ((object)account != null)
			{
				this.I = account.BE;
                Z = account.UI;
                at = account.VI;
                au = account.WI;
			}
		}

		public virtual object LG()
		{
			// MemberwiseClone makes a shallow copy, so both instances refer to the same field
			// objects.
			WinPhoneContactAccount copy = FPL.I(MemberwiseClone());
			return copy;
		}

		public string BE
		{
			get
			{
				return I;
			}
			set
			{
				I = value;
			}
		}

		public string UI
		{
			get
			{
				return Z;
			}
			set
			{
				Z = value;
			}
		}

		public DAI VI
		{
			get
			{
				return at;
			}
			set
			{
				at = value;
			}
		}

		public int NHB
		{
			get
			{
				return ar;
			}
			set
			{
				ar = value;
			}
		}

		public bool WI
		{
			get
			{
				return au;
			}
			set
			{
				au = value;
			}
		}
	}

}
