/*
 * Declares the handler signature that receives iTunesDBErrorEventArgs error notifications.
 */
using ZALRELIN;

namespace MobileTrans
{
	#region Delegates

	public delegate void iTunesDBErrorHandler(object sender, iTunesDBErrorEventArgs e);

	#endregion
}
