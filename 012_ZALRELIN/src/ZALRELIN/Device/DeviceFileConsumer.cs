/*
 * Presents one device media item as a writable file target. Name, path, size, MIME type and times
 * are read from the wrapped IFileMedia, and Create, OpenRead and Open all pass a FileStreamAccess
 * mode to that media's Open. The time and attribute setters throw NotSupportedException, and
 * Parent is null because the item is not placed in a directory tree.
 */
using System;
using System.IO;
using ZALRELIN;

namespace ZALRELIN.Device
{
	public class DeviceFileConsumer : IFileConsumer, IFileInfo
	{
		/// <summary>
		/// The single backing media object; every member except the fixed-value ones reads through
		/// it.
		/// </summary>
		private IFileMedia destMedia;

		public DeviceFileConsumer(IFileMedia media)
		{
			destMedia = media;
		}

		#region IFileSystemInfo Members

		public string Name
		{
			get { return destMedia.FileName; }
		}

		public string FullName
		{
			get { return destMedia.Path; }
		}

		public string Extension
		{
			get { return destMedia.Extension; }
		}
		#endregion

		#region IFileInfo Members
		public long Length
		{
			get { return destMedia.Size; }
		}

		public string MimeType
		{
			get { return destMedia.MimeType; }
		}

		public DateTime CreationTime
		{
			get { return destMedia.AddedTime; }
			set
			{
				throw new System.NotSupportedException();
			}
		}

		public DateTime LastWriteTime
		{
			get { return destMedia.ModifiedTime; }
			set
			{
				throw new System.NotSupportedException();
			}
		}

		public DateTime LastAccessTime
		{
			get
			{
				// A ModifiedTime of DateTime.MinValue means no modification time was recorded, so
				// the added time is reported instead.
				DateTime t = destMedia.ModifiedTime;
				if (t == DateTime.MinValue) t = destMedia.AddedTime;
				return t;
			}
			set
			{
				throw new System.NotSupportedException();
			}
		}

		public FileAttributes Attributes
		{
			get { return FileAttributes.Normal; }
			set
			{
				throw new System.NotSupportedException();
			}
		}
		public bool Exists
		{
			get
			{
				// A null media counts as missing. Otherwise only the Normal and DirtyValue states
				// count as existing. The cast throws InvalidCastException if the media does not
				// implement IDataItem.
				return destMedia != null
					&& (((IDataItem)destMedia).ItemState == DataItemState.Normal
					|| ((IDataItem)destMedia).ItemState == DataItemState.DirtyValue);
			}
		}
		public bool IsVirtual { get { return true; } }
		#endregion

		#region  IFileSystemInfo Members

		public FileSystemType FileType
		{ get { return FileSystemType.File; } }

		public bool IsReadOnly
		{ get { return false; } }

		IDirectoryInfo IFileSystemInfo.Parent
		{ get { return null; } }

		public IMutableDirectoryInfo Parent
		{ get { return null; } }

		public void Refresh()
		{ }

		public IFileSystemPathUtils PathUtils
		{ get { return UnixPathUtilsBase.Instance; } }

		public void Delete()
		{
			// Save runs right after Delete on the same media, so the change is stored before this
			// method returns.
			destMedia.Delete();
			destMedia.Save();
		}
		#endregion

		public Stream Create(FileOptions options)
		{
			// Create combines the Create and Write flags in one Open call, so the returned stream
			// is opened for writing a new file.
			return destMedia.Open(FileStreamAccess.Create | FileStreamAccess.Write, options);
		}

		public Stream OpenRead(FileOptions options)
		{
			return destMedia.Open(FileStreamAccess.Read, options);
		}

		public Stream Open(FileStreamAccess access, FileOptions options)
		{
			return destMedia.Open(access, options);
		}
	}
}
