/*
 * Message types: SMS is 0, MMS 1, iMessage 2 and Unknown -1.
 */
namespace A
{
	public enum GEI
	{
		SMS = 0,
		MMS = 1,
		iMessage = 2,
		Unknown = -1
	}
}
