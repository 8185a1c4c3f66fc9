/*
 * Folder description with a settable path and read-only creation and modification times.
 */
using A;
using System;

namespace MobileDevice
{
	public interface IFolderInfo
	{
		string Path { get; set; }

		DateTime CreationTime { get; }

		DateTime ModificationTime { get; }
	}
}
