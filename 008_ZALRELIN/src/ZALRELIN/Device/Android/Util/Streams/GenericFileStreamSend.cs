/*
 * A plain upload operation that uses the inherited read-and-copy behaviour of
 * GenericFileStreamRead unchanged and only forwards its constructor arguments.
 */
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Util.Streams
{
	internal class GenericFileStreamSend : GenericFileStreamRead
	{
		#region Construction
		public GenericFileStreamSend(ICancelObject cancelProvider, ManagedReadStream fileStream, string remoteFilePath, IQDispatcher dispatcher, object tag)
			: base(cancelProvider, fileStream, remoteFilePath, dispatcher, tag)
		{
		}
		#endregion
	}
}
