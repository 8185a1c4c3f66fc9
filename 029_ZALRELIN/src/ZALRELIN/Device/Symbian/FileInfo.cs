/*
 * Wraps one entry from a Nokia PC Suite file listing as an IDeviceFileInfo. It has a constructor
 * for a file record and one for each of two folder record types. Each constructor maps the same
 * three attribute bits onto FileAttribute flags, joins the two 32-bit halves of the record's time
 * into a Windows file time, and sets the entry's type. The properties then only read these fields.
 */
using System;
using ZALRELIN.Device;
using ZALRELIN.ThirdParty.Nokia;

namespace ZALRELIN.Device.Symbian {
	class FileInfo : IDeviceFileInfo {
		#region Variables

		private string fileName;
		private string filePath;
		/// <summary>
		/// Starts at the enum's zero value; each constructor ORs in Readonly for bit 256, Hidden
		/// for bit 512 and System for bit 1024.
		/// </summary>
		private FileAttribute attribute;
		private long fileSize;
		private DateTime lastWriteTime;
		private FileSystemType fileType;
		/// <summary>
		/// Stays false for files; the folder constructors either take it from the caller or derive
		/// it from the record.
		/// </summary>
		private bool hasChildFolder;
		#endregion

		#region Constructors

		public FileInfo(CONAPI_FILE_INFO fileInfo, string fullPath) {
			if ((fileInfo.iAttributes & 256) != 0) {
				attribute |= Device.FileAttribute.Readonly;
			}
			if ((fileInfo.iAttributes & 512) != 0) {
				attribute |= Device.FileAttribute.Hidden;
			}
			if ((fileInfo.iAttributes & 1024) != 0) {
				attribute |= Device.FileAttribute.System;
			}
			this.filePath = fullPath;
			this.fileName = fileInfo.pstrName;
			this.fileSize = fileInfo.iFileSize;
			// The high word is shifted into the upper 32 bits, so high 1 and low 0 give
			// 4294967296. If the low word is a signed value, the mask stops its sign bits from
			// filling the high half.
			long tmp = (long)fileInfo.tFileTime.dwHighDateTime << 32;
			tmp |= fileInfo.tFileTime.dwLowDateTime & 0xFFFFFFFF;
			// FromFileTime reads the value as 100-nanosecond ticks since 1601 UTC and returns
			// local time; a negative value throws.
			lastWriteTime = DateTime.FromFileTime(tmp);
			this.fileType = FileSystemType.File;
		}

		public FileInfo(CONAPI_FOLDER_INFO fileInfo, string fullPath, bool hasChildFolder) {
			if ((fileInfo.iAttributes & 256) != 0) {
				attribute |= Device.FileAttribute.Readonly;
			}
			if ((fileInfo.iAttributes & 512) != 0) {
				attribute |= Device.FileAttribute.Hidden;
			}
			if ((fileInfo.iAttributes & 1024) != 0) {
				attribute |= Device.FileAttribute.System;
			}
			this.filePath = fullPath;
			this.fileName = fileInfo.pstrName;
			this.fileSize = 0;
			this.fileType = FileSystemType.Directory;
			long tmp = (long)fileInfo.tFolderTime.dwHighDateTime << 32;
			tmp |= fileInfo.tFolderTime.dwLowDateTime & 0xFFFFFFFF;
			lastWriteTime = DateTime.FromFileTime(tmp);
			this.hasChildFolder = hasChildFolder;
		}

		public FileInfo(CONAPI_FOLDER_INFO2 fileInfo, string fullPath) {
			if ((fileInfo.iAttributes & 256) != 0) {
				attribute |= Device.FileAttribute.Readonly;
			}
			if ((fileInfo.iAttributes & 512) != 0) {
				attribute |= Device.FileAttribute.Hidden;
			}
			if ((fileInfo.iAttributes & 1024) != 0) {
				attribute |= Device.FileAttribute.System;
			}
			this.filePath = fullPath;
			this.fileName = fileInfo.pstrName;
			this.fileSize = 0;
			this.fileType = FileSystemType.Directory;
			long tmp = (long)fileInfo.tFolderTime.dwHighDateTime << 32;
			tmp |= fileInfo.tFolderTime.dwLowDateTime & 0xFFFFFFFF;
			lastWriteTime = DateTime.FromFileTime(tmp);
			// Unlike the other folder constructor, this one takes the child-folder flag from the
			// record, and any positive folder count sets it.
			hasChildFolder = fileInfo.iContainFolders > 0;
		}

		#endregion

		#region IDeviceFileInfo Members

		public FileAttribute FileAttributes {
			get { return attribute; }
		}

		public string Path {
			get { return filePath; }
		}

		public string Name {
			get { return fileName; }
		}

		public long Length {
			get { return fileSize; }
		}

		public DateTime LastWriteTime {
			get { return lastWriteTime; }
		}
		
		public DateTime CreationTime {
			// No creation time is carried, so this is always DateTime.MinValue; ShortCutPath
			// likewise just repeats Path.
			get { return DateTime.MinValue; }
		}
		
		public string ShortCutPath {
			get { return filePath; }
		}

		public bool IsFolder {
			get { return this.FileType == FileSystemType.Directory; }
		}

		public bool HasChildFolder {
			get { return hasChildFolder; }
		}
		
		public FileSystemType FileType {
			get { return this.fileType; }
		}

		#endregion
	}
}
