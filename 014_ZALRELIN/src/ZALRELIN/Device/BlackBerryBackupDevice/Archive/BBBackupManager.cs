/*
 * Collects .bbb backup files from up to two folders: the path returned by Util.GetBerryBackupPath
 * and the BlackBerryBackupPath setting. The configured folder is read only when it is set and
 * differs from the first path as a plain string, so the same folder written two ways is listed
 * twice. BackupDiretoryInfo wraps one folder and lists its matching files. Errors while reading
 * the configured folder are swallowed; errors while listing a folder are traced.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Backup;
using ZALRELIN.Device.BlackBerry.Archive;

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
			List<BackupFileInfo> filepathList = new List<BackupFileInfo>();

			string path = null;
			Util.GetBerryBackupPath(out path);

			// A missing or empty path skips this folder but still lets the configured one be
			// tried.
			if (!string.IsNullOrEmpty(path))
			{
				if (Directory.Exists(path))
				{
					BackupDiretoryInfo diretory = new BackupDiretoryInfo(path);
					filepathList.AddRange(diretory.GetFiles());
				}
			}
			// Any exception from reading the setting or the folder is ignored, and only the files
			// already found are returned.
			try
			{
				if (!string.IsNullOrEmpty(BaseConfig.Instance.Backup.BlackBerryBackupPath))
				{
					if (path != BaseConfig.Instance.Backup.BlackBerryBackupPath)
					{
						BackupDiretoryInfo diretory = new BackupDiretoryInfo(BaseConfig.Instance.Backup.BlackBerryBackupPath);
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
		/// <summary>
		/// Directory.GetFiles treats a three-letter extension pattern as also matching longer
		/// extensions that start with it, so a name such as x.bbbx is listed too.
		/// </summary>
		private string fileExtendName = "*.bbb";
		private string filePath = string.Empty;

		public BackupDiretoryInfo(string backupPath)
		{
			// Strips leading and trailing NUL characters; a null path throws here.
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
			// Queried from disk on each read, not cached.
			get { return Directory.GetCreationTime(this.filePath); }
		}

		public BackupFileInfo[] GetFiles()
		{
			List<BackupFileInfo> filepathList = new List<BackupFileInfo>();
			if (Directory.Exists(this.filePath))
			{
				try
				{
					// Only the top folder is searched.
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
					// The failure is traced, and whatever was added before it is still returned.
					Trace.WriteLine(e.Message);
				}
			}
			return filepathList.ToArray();
		}
	}
}
