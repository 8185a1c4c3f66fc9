/*
 * Opens streams on the device path this entry holds: QF goes through the service's DB with read
 * mode IYE.Z, FF through its EB with IYE.BB, and EB maps the generic open mode to a device mode
 * first.
 */
using System;
using System.IO;

using ZALRELIN;
using ZALRELIN.Tasks;
using ZALRELIN.Device;
using ZALRELIN.Logger;
using ZALRELIN.Utilities;

namespace A
{
	/// <summary>
	/// IOS/IPhone file class
	/// </summary>
	public class AFCFileInfo : AFCFileSystemInfo, IJL, HJL, PJL, JJL, LJL, OJL, KJL, IDataSource, IDataTarget, MJL, QJL
	{
#region Constructor
		/// <summary>
		/// Main constructor
		/// </summary>
		public AFCFileInfo(AFCFileService pDevice, string sPath) : base(pDevice, sPath)
		{
		}
#endregion
		
#region Open
		public Stream QF(FileOptions eOptions)
		{
			return I.DB(ct);
		}

		public Stream FF(FileOptions eOptions)
		{
			return I.EB(ct);
		}

		/// <summary>
		/// Create maps to IYE.BB, Open to IYE.Z and ReadWrite to IYE.AB; any other value throws
		/// ArgumentException.
		/// </summary>
		public Stream EB(ZIL eMode, FileOptions eOptions)
		{
			IYE eDeviceMode;

			switch (eMode)
			{
				case ZIL.Create:
					eDeviceMode = IYE.BB;
					break;
				case ZIL.Open:
					eDeviceMode = IYE.Z;
					break;
				case ZIL.ReadWrite:
					eDeviceMode = IYE.AB;
					break;
				default:
					throw new ArgumentException("Unknown open mode: ");
			}

			return I.DB(ct, eDeviceMode);
		}
#endregion
#region HJL
        AJL HJL.UB => IAB;
		#endregion
	}
}
