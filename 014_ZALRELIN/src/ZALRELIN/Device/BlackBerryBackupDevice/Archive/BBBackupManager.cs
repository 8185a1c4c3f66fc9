using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Backup;

namespace ZALRELIN.Device.BlackBerryBackupDevice.Archive
{
	/// <summary>
	/// 管理已备份的文件
	/// </summary>
	public static class BBBakcupManager
	{
		/// <summary>
		/// 获取备份文件夹下的所有备份文件
		/// </summary>
		/// <returns>文件路径列表</returns>
		public static BackupFileInfo[] GetFiles()
		{
			// Files found in the user's backup folder come first, then those from the configured
			// folder; the second folder is skipped when it equals the first, so the same archive
			// is not listed twice.
			List<BackupFileInfo> filepathList = new List<BackupFileInfo>();

			string path = null;
			Util.GetBerryBackupPath(out path);

			if (!string.IsNullOrEmpty(path))
			{
				if (Directory.Exists(path))
				{
					BackupDiretoryInfo diretory = new BackupDiretoryInfo(path);
					filepathList.AddRange(diretory.GetFiles());
				}
			}
			// Any exception reading the configured folder is swallowed, leaving whatever the first
			// folder already produced.
			try
			{
				if (!string.IsNullOrEmpty(ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath))
				{
					if (path != ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath)
					{
						BackupDiretoryInfo diretory = new BackupDiretoryInfo(ZalrelinConfig.AppConfig.Backup.BlackBerryBackupPath);
						filepathList.AddRange(diretory.GetFiles());
					}
				}
			}
			catch { }

			return filepathList.ToArray();
		}
	}

	/// <summary>
	/// 文件夹
	/// </summary>
	public class BackupDiretoryInfo
	{
		private string fileExtendName = "*.bbb";
		private string filePath = string.Empty;

		public BackupDiretoryInfo(string backupPath)
		{
			// Trailing and leading NUL characters are stripped from the path, so a path taken from
			// a fixed-size buffer still matches on disk.
			this.filePath = backupPath.Trim(new char[] { '\0' });
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string Name
		{
			get { return Path.GetFileName(this.filePath); }
		}

		/// <summary>
		/// 文件地址
		/// </summary>
		public string FilePath
		{
			get
			{
				return filePath;
			}
		}

		/// <summary>
		/// 创建时间
		/// </summary>
		public System.DateTime CreationTime
		{
			get { return Directory.GetCreationTime(this.filePath); }
		}

		/// <summary>
		/// Returns an empty array when the folder is missing or cannot be listed; the error message
		/// only goes to the trace output.
		/// </summary>
		public BackupFileInfo[] GetFiles()
		{
			List<BackupFileInfo> filepathList = new List<BackupFileInfo>();
			if (Directory.Exists(this.filePath))
			{
				try
				{
					// Only files matching the "*.bbb" pattern are turned into archive entries.
					var files = Directory.GetFiles(this.filePath, this.fileExtendName);
					if (files.Length > 0)
					{
						foreach (var file in files)
						{
							BackupFileInfo info = new BackupFileInfo(file);
							filepathList.Add(info);
						}
					}
				}
				catch (System.Exception e)
				{
					Trace.WriteLine(e.Message);
				}
			}
			return filepathList.ToArray();
		}
	}

	/// <summary>
	/// 备份文件
	/// </summary>
	public class BackupFileInfo : IBackupFileInfo
	{
		private FileInfo fileInfo;

		public BackupFileInfo(string filePath)
		{
			this.fileInfo = new FileInfo(filePath);
		}

		/// <summary>
		/// 名称
		/// </summary>
		public string Name
		{
			get { return this.fileInfo.Name; }
		}

		/// <summary>
		/// 文件地址
		/// </summary>
		public string FilePath
		{
			get
			{
				return this.fileInfo.FullName;
			}
		}

		/// <summary>
		/// 创建时间
		/// </summary>
		public System.DateTime CreationTime
		{
			get { return this.fileInfo.CreationTime; }
		}

		private BlackBerryDevice device;

		/// <summary>
		/// The device is created on first access and kept, so every caller shares one device and
		/// one open file per archive.
		/// </summary>
		public IMobileDevice Device
		{
			get
			{
				if (this.device == null)
				{
					this.device = new BlackBerryDevice(this.fileInfo.FullName);
				}

				return device;
			}
		}

		/// <summary>
		/// 备份文件是否已加密
		/// </summary>
		public bool IsEncryption
		{
			// Reports false until Device has been read at least once, because no device exists yet
			// to inspect the archive.
			get
			{
				if (this.device != null)
				{
					return this.device.FileManager.IsEncryption;
				}

				return false;
			}
		}

		/// <summary>
		/// Nothing is deleted when Device was never read, since the method only acts on an existing
		/// device.
		/// </summary>
		public void Delete()
		{
			if (this.device != null)
			{
				// The device is closed and released before the file is deleted so that its own
				// handle does not keep the file locked.
				this.device.DisConnect();
				this.device.Dispose();
				this.device = null;
				try
				{
					File.Delete(this.fileInfo.FullName);
				}
				catch
				{
					// If the file is still locked, deletion is retried every second after an
					// initial two-second wait.
					timer = new Timer(new TimerCallback(DeleteFunc), null, 2000, 1000);
				}
			}
		}

		private Timer timer;

		/// <summary>
		/// Runs on a thread-pool timer thread; the timer is disposed only on a tick that finds the
		/// file already gone, which means one extra tick after a successful delete.
		/// </summary>
		void DeleteFunc(object p)
		{
			lock (this.timer)
			{
				try
				{
					if (File.Exists(fileInfo.FullName))
					{
						File.Delete(fileInfo.FullName);
					}
					else
					{
						timer.Dispose();
					}
				}
				catch
				{
				}
			}
		}
	}
}
