/*
 * Plain record for one calendar folder and its account, filled by CalendarDB. ToString formats its
 * id, account id and title.
 */
namespace A
{
    public class BB10CalendarItem : HTB
	{
		public int Id;

		public string Title;

		public int AccountId;

		public string AccountName;

		public string AccountType;

		public override string ToString()
		{
			return string.Format(LFC.I(4794), this.Id, this.AccountId, this.Title);
		}
	}
}
