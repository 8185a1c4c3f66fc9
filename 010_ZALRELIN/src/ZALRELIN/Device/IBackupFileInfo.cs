using System;

namespace ZALRELIN.Device
{
	/// <summary>
	/// One backup that a restore can start from (a backup file or folder), with the device that
	/// reads it.
	/// </summary>
	public interface IBackupFileInfo
	{
		string Name { get; }

		string FilePath { get; }

		DateTime CreationTime { get; }

		IMobileDevice Device { get; }

		bool IsEncryption { get; }

		void Delete();
	}
}
