/*
 * Plain record for one event attendee, built from an attendee row. ToString formats its id, name
 * and email.
 */
namespace A
{
    public class BB10EventAttendeeItem : HTB
    {
        public int Id;

	    public string Name;

	    public string Email;

        public override string ToString()
		{
			return string.Format(LFC.I(4865), this.Id, this.Name, this.Email);
		}
    }
}
