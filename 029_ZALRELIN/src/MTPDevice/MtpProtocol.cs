/*
 * Declares callback delegates for transfer progress and item changes, fixed integer codes for
 * packet, folder, file, transfer and session commands, item actions and results, and the IPacket
 * shape of a command with its length and payload bytes.
 */
namespace MTPDevice
{
	internal delegate void ProgressHandler(int percent);

	internal delegate void ItemChangedHandler(ItemAction action, ObjectId itemId);

	internal enum PacketCommand : int
	{
		Hello = 33,
		Goodbye = 34,
		ListFolder = 64,
		Connect = 32,
		Ping = 36,
		Pong = 37,
		Status = 35,
		Error = 48,
		ListFolderNext = 65,
		ListFolderEnd = 66,
		ReadFile = 80,
		ReadFileNext = 81,
		ReadFileEnd = 82,
		WriteFile = 96,
		WriteFileNext = 97,
		WriteFileEnd = 98,
		DeleteFile = 112,
		DeleteFolder = 113,
		CreateFolder = 114,
	}

	internal enum ItemAction : int
	{
		Added = 2,
		Updated = 3,
		Deleted = 4,
		Moved = 5,
		Renamed = 6,
	}

	internal enum FolderCommand : int
	{
		Open = 256,
		Read = 257,
		Close = 258,
	}

	internal enum FileCommand : int
	{
		Open = 259,
		Read = 260,
		Close = 261,
	}

	internal enum TransferCommand : int
	{
		Begin = 272,
		Data = 273,
		End = 274,
	}

	internal enum SessionCommand : int
	{
		Start = 288,
		Stop = 289,
		Status = 304,
	}

	internal enum ResultCode : int
	{
		Busy = 9,
		Failed = 19,
	}

	/// <summary>
	/// Length and Data are set independently; nothing here keeps Length equal to the payload size.
	/// </summary>
	public interface IPacket
	{
		int Command
		{
			get;
			set;
		}
		int Length
		{
			get;
			set;
		}
		byte[] Data
		{
			get;
			set;
		}
	}
}
