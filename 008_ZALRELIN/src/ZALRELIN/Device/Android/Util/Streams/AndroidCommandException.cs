/*
 * An IOException that also carries a numeric error code; the message-only constructor leaves
 * ErrorCode at 0.
 */
using System.IO;

namespace ZALRELIN.Device.Android.Util.Streams
{
	public class AndroidCommandException : IOException
	{
		private int errorCode;

		public AndroidCommandException(string message, int errorCode)
			: base(message)
		{
			this.errorCode = errorCode;
		}

		public AndroidCommandException(string message)
			: base(message)
		{
		}

		public int ErrorCode
		{
			get { return errorCode; }
		}
	}
}
