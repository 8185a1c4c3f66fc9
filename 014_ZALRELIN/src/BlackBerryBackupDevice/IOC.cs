using System.Runtime.InteropServices;
using ZALRELIN.Device;

namespace BlackBerryBackupDevice
{
	[StructLayout(LayoutKind.Auto)]
	internal sealed class IOC
	{
		/// <summary>
		/// Direct cast: a wrong type throws, while null passes through.
		/// </summary>
		internal static CMC I(object value)
		{
			return (CMC)value;
		}
	}
}
