/*
 * Call directions and outcomes, from Unknown at 0 to Unsaved at 5.
 */
namespace A
{
	public enum CallKind
	{
		Unknown = 0,
		OutAccept = 1,
		OutMissed = 2,
		InAccept = 3,
		InMissed = 4,
		Unsaved = 5
	}
}
