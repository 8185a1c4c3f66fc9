using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.ComTypes;
using System.Security;

namespace A {
	/// <summary>
	/// Passed by ref to LIBMTP_Open_Raw_Device, so its layout must stay in step with the native raw
	/// device.
	/// </summary>
	public struct HYD {
		public GYD I;
		public uint bk;
		public byte bl;
	}
}
