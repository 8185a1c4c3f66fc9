/*
 * Represents one file or directory on a device as a data item whose properties all read and write
 * a FileSystemInfoRecord held by the DataItem base, so that record is the single store of the
 * entry's fields. The constructor derives name, extension and MIME type from a Unix-style path and
 * stamps all three times with the current local time. FileType keeps the Directory attribute flag
 * in step, and Exists is derived from the item's state rather than from any file system.
 */
using System;
using System.IO;

using ZALRELIN.Common;

namespace ZALRELIN.Device.Base
{
	public abstract class BaseDeviceFileSystemInfo : DataItem<BaseDeviceFileSystemInfo.FileSystemInfoRecord>, IDeviceFileSystemInfo
	{
		/// <summary>
		/// Plain field bag used as the record type of the DataItem base; every property below is a
		/// view over one of these fields.
		/// </summary>
		public class FileSystemInfoRecord : DataRecord
		{
			public string Name;
			public string FullName;
			public string Extension;
			public DateTime CreationTime;
			public DateTime LastWriteTime;
			public DateTime LastAccessTime;
			public FileSystemType FileType;
			public FileAttributes Attributes;
			public string MimeType;
			public bool IsReadOnly;
			public long Length;
		}

		#region Constructors
		
		public BaseDeviceFileSystemInfo(string path)
		{
			Name = UnixPath.GetFileName(path);
			string extension = Extension = UnixPath.GetExtensionWithoutDot(path);
			// Must follow the Name assignment: the Name setter also rewrites Record.FullName from
			// the directory of the not-yet-set path, and this line replaces that result with the
			// real path.
			FullName = path;
			MimeType = MimeTypes.MimeTypeByExtension(extension);

			DateTime dt = LastAccessTime = LastWriteTime = CreationTime = DateTime.Now;

			// FileType is not set here, so the Directory flag stays absent until the FileType
			// setter adds it.
			Attributes = FileAttributes.Device|FileAttributes.Offline;
		}
		#endregion
		
		#region IDeviceFileSystemInfo Members

		public string Name
		{
			get
			{
				return Record.Name;
			}
			// Renaming keeps the entry's directory: the new FullName is the old FullName's
			// directory combined with value, while Extension and MimeType are left unchanged.
			set
			{
				Record.Name = value;
				Record.FullName = UnixPath.Combine(UnixPath.GetDirectoryName(FullName), value);
			}
		}

		public string FullName
		{
			get
			{
				return Record.FullName;
			}
			set
			{
				Record.FullName = value;
			}
		}

		public string Extension
		{
			get
			{
				return Record.Extension;
			}
			set
			{
				Record.Extension = value;
			}
		}

		public DateTime CreationTime
		{
			get
			{
				return Record.CreationTime;
			}
			set
			{
				Record.CreationTime = value;
			}
		}

		public DateTime LastWriteTime
		{
			get
			{
				return Record.LastWriteTime;
			}
			set
			{
				Record.LastWriteTime = value;
			}
		}

		public DateTime LastAccessTime
		{
			get
			{
				return Record.LastAccessTime;
			}
			set
			{
				Record.LastAccessTime = value;
			}
		}

		public FileAttributes Attributes
		{
			get
			{
				return Record.Attributes;
			}
			set
			{
				Record.Attributes = value;
			}
		}

		public FileSystemType FileType
		{
			get
			{
				return Record.FileType;
			}
			// Setting Attributes directly does not update FileType; only this setter ties the two
			// together, adding or clearing the Directory flag.
			set
			{
				Record.FileType = value;
				if (value == FileSystemType.Directory)
				{
					Record.Attributes |= FileAttributes.Directory;
				}
				else
				{
					Record.Attributes &= (~FileAttributes.Directory);
				}
			}
		}

		public bool IsVirtual
		{
			get { return true; }
		}

		public string MimeType
		{
			get
			{
				return Record.MimeType;
			}
			set
			{
				Record.MimeType = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return Record.IsReadOnly;
			}
			set
			{
				Record.IsReadOnly = value;
			}
		}

		public long Length
		{
			get
			{
				return Record.Length;
			}
			set
			{
				Record.Length = value;
			}
		}

		#endregion
		
		#region IFileSystemInfoExists Members

		/// <summary>
		/// Only OriginItem, Modified and Deleted count, so an Added item reports false while a
		/// Deleted one still reports true.
		/// </summary>
		public virtual bool Exists
		{
			get
			{
				DataItemState state = ItemState;
				return state == DataItemState.OriginItem || state == DataItemState.Modified || state == DataItemState.Deleted;
			}
		}
		IDirectoryInfo IFileSystemInfo.Parent
		{
			get { throw new NotImplementedException(); }
		}

		void IFileSystemInfo.Refresh()
		{
			throw new NotImplementedException();
		}

		IFileSystemPathUtils IFileSystemInfo.PathUtils
		{
			get { return UnixPathUtilsBase.Instance; }
		}

		#endregion

		#region IMobileItemSync Members

		IAsyncTask IMobileItemSync.Save(SyncItemCompletedHandler completed, object userState)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
