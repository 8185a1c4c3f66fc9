/*
 * Describes one backed-up photo read-only by id, title, path, size, creation time and photo type;
 * no member has a setter.
 */
using System;

namespace BlackBerryBackupDevice
{
	public interface IBackupPhotoInfo
	{
		int Id { get; }

		string Title { get; }

		string Path { get; }

		long Size { get; }

		DateTime CreateTime { get; }

		ZALRELIN.Device.BlackBerry.PhotoType Type { get; }
	}
}
