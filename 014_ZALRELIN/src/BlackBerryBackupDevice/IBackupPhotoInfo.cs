using System;

namespace BlackBerryBackupDevice
{
	/// <summary>
	/// Read-only view of one photo entry: numbers, text, size, date and photo type.
	/// </summary>
	public interface RKC
	{
		int I { get; }

		string Z { get; }

		string AB { get; }

		long BB { get; }

		DateTime CB { get; }

		ZALRELIN.Device.BlackBerry.PhotoType DB { get; }
	}
}
