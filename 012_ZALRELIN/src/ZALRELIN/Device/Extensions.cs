/*
 * Extension methods that wrap paths and streams in the provider and consumer types the device
 * interfaces take: FileProvider, FileConsumer, StreamProvider and StreamConsumer. Each then
 * forwards to the matching interface call. Other helpers read a media capability's extension list
 * to filter file names and build dialog filter strings. The statistics helper keeps a registry
 * keyed by statistics object, so a LoadStat call made while a load is running returns that same
 * task; an entry is removed when its load completes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.IO;
using ZALRELIN.Device;
using MediaCapacitabilities = ZALRELIN.Device.MediaCapacitability;

namespace ZALRELIN.Device
{
	public static class IBaseFolderHelper
	{
		public static IAsyncTask GetThumbnail(
			this IBaseFolder This, Stream destStream, Size resolution,
			SyncCompletedHandler completed, Object userState)
		{
			return This.GetThumbnail(new StreamConsumer(destStream), resolution, completed, userState);
		}
	}

	public static class IDeviceAppItemHelper
	{
		public static IDeviceAppItem Install(this IAppItemList This, string sourcePath, string destFileName,
			AppInstallMedia appInstallMedia, bool overwrite,
			SyncCompletedHandler completed, Object userState, out IAsyncTask task)
		{
			var sourceInfo = new FileProvider(sourcePath);
			// Zero means no install option flags. OverWrite is the only flag this method adds.
			AppInstallOptions options = 0;
			if (overwrite) options |= AppInstallOptions.OverWrite;
			// The new item is named after the source file's Name. It is returned at once while the
			// Put task runs.
			var track = This.Add(sourceInfo.Name);
			task = track.Put(sourceInfo, appInstallMedia, options, completed, userState);
			return track;
		}
		public static IDeviceAppItem Install(this IAppItemList This, string sourcePath,
			AppInstallMedia appInstallMedia, bool overwrite,
			SyncCompletedHandler completed, Object userState, ref IAsyncTask task)
		{
			// Passes null for destFileName, and the incoming value of task is overwritten.
			return Install(This, sourcePath, null, appInstallMedia, overwrite, completed, userState, out task);
		}
		public static IAsyncTask Write(this IDeviceAppItem This, string sourcePath, string destFileName,
			AppInstallMedia appInstallMedia, bool overwrite,
			SyncCompletedHandler completed, Object userState)
		{
			var sourceInfo = new FileProvider(sourcePath);
			AppInstallOptions options = 0;
			if (overwrite) options |= AppInstallOptions.OverWrite;
			return This.Put(sourceInfo, appInstallMedia, options, completed, userState);
		}
	}
	public static class IFileManagerHelper
	{
		public static IAsyncTask WriteFile(this IFileManager This, string destPath, string sourcePath,
			SyncCompletedHandler completed, Object userState)
		{
			return This.PutFile(destPath, new FileProvider(sourcePath), completed, userState);
		}
		public static IAsyncTask PutFile(this IFileManager This, string destPath, string sourcePath,
			SyncCompletedHandler completed, Object userState)
		{
			return This.PutFile(destPath, new FileProvider(sourcePath), completed, userState);
		}

		[Obsolete("Use PutFile instead.")]
		public static IAsyncTask WriteFile(this IFileManager This, string destPath, Stream sourceStream,
			SyncCompletedHandler completed, Object userState)
		{
			return This.PutFile(destPath, new StreamProvider(sourceStream), completed, userState);
		}

		[Obsolete("Use GetFile instead.")]
		public static IAsyncTask ReadFile(this IFileManager This, string deviceFile, Stream destStream,
			SyncCompletedHandler completed, Object userState)
		{
			return This.GetFile(deviceFile, new StreamConsumer(destStream), completed, userState);
		}
		public static IAsyncTask ReadFile(this IFileManager This, string deviceFile, string destPath,
			SyncCompletedHandler completed, Object userState)
		{
			return This.GetFile(deviceFile, new FileConsumer(destPath), completed, userState);
		}
		public static IAsyncTask GetFile(this IFileManager This, string deviceFile, string destPath,
			SyncCompletedHandler completed, Object userState)
		{
			return This.GetFile(deviceFile, new FileConsumer(destPath), completed, userState);
		}
		public static IAsyncTask GetThumbnail(
			this IFileManager This, Stream destStream, string deviceFile, Size resolution,
			SyncCompletedHandler completed, Object userState)
		{
			return This.GetThumbnail(new StreamConsumer(destStream), deviceFile, resolution, completed, userState);
		}
	}
	public static class IFileMediaHelper
	{
		public static IAsyncTask Read(this IFileMedia This, string destPath,
			SyncCompletedHandler completed, Object userState)
		{
			return This.Get(new FileConsumer(destPath), completed, userState);
		}

		[Obsolete("Use Get instead.")]
		public static IAsyncTask Read(this IFileMedia This, Stream stream,
			SyncCompletedHandler completed, Object userState)
		{
			return This.Get(new StreamConsumer(stream), completed, userState);
		}

		public static IAsyncTask Write(this IFileMedia This, string sourcePath,
			SyncCompletedHandler completed, Object userState)
		{
			return This.Put(new FileProvider(sourcePath), completed, userState);
		}

		[Obsolete("Use Put instead.")]
		public static IAsyncTask Write(this IFileMedia This, Stream stream,
			SyncCompletedHandler completed, Object userState)
		{
			return This.Put(new StreamProvider(stream), completed, userState);
		}


		[Obsolete("Use IStreamStorage instead.")]
		public static IAsyncTask GetThumbnail(this IFileMedia This, Stream destStream, Size resolution,
			SyncCompletedHandler completed, Object userState)
		{
			return This.GetThumbnail(new StreamConsumer(destStream), resolution, completed, userState);
		}

		public static IAsyncTask SetThumbnail(this IFileMedia This, Stream sourceStream,
			SyncCompletedHandler completed, Object userState)
		{
			return This.SetThumbnail(new StreamProvider(sourceStream), completed, userState);
		}
	}


	public static class IMediaCapacitabilityHelper
	{
		public static IDictionary<string, bool> GetSupportFileExtensions(this IMediaCapacitability This)
		{
			// A null extension list gives an empty dictionary, and null or empty entries are
			// skipped. Entries that are equal after lowercasing, such as "MP3" and "mp3", make Add
			// throw ArgumentException.
			Dictionary<string, bool> supports = new Dictionary<string, bool>();
			String[] exts = This.SupportFileExtensions;
			if (exts != null)
			{
				foreach (string ext in exts)
				{
					if (!string.IsNullOrEmpty(ext))
						supports.Add(ext.SafeToLower(), true);
				}
			}
			return supports;
		}

		public static ICollection<string> GetSupportFiles(this IMediaCapacitability This, ICollection<string> files)
		{
			List<string> supportFiles = new List<string>();
			IDictionary<string, bool> extDict = This.GetSupportFileExtensions();
			// A "*" entry accepts every file. The input collection itself is returned, not a copy.
			bool all = extDict.ContainsKey("*");
			if (all)
			{
				return files;
			}

			foreach (string file in files)
			{
				// The extension is lowercased before lookup, matching the lowercased keys, so
				// "song.MP3" matches an "mp3" entry.
				string ext = UnixPath.GetExtensionWithoutDot(file).ToLower();
				if (extDict.ContainsKey(ext))
				{
					supportFiles.Add(file);
				}
			}
			return supportFiles;
		}

		public static bool IsSupportFile(this IMediaCapacitability This, string fileName)
		{
			IDictionary<string, bool> extDict = This.GetSupportFileExtensions();
			bool safe = extDict.ContainsKey("*");
			return safe || extDict.ContainsKey(UnixPath.GetExtensionWithoutDot(fileName).ToLower());
		}
		public static string GetSupportFileFilter(this IMediaCapacitability This, string filterName)
		{

			// Builds a description|pattern pair for file dialogs. filterName "Music" with
			// extensions mp3 and wav gives "Music (*.mp3;*.wav)|*.mp3;*.wav". Extensions are used
			// as given, without lowercasing or skipping empty entries.
			StringBuilder builder = new StringBuilder();
			builder.Append(filterName);
			builder.Append(" (");
			StringBuilder extbuilder = new StringBuilder();
			String[] exts = This.SupportFileExtensions;
			foreach (string ext in exts)
			{
				if (extbuilder.Length > 0)
				{
					extbuilder.Append(";");
				}
				extbuilder.AppendFormat("*.{0}", ext);
			}
			builder.Append(extbuilder.ToString());
			builder.Append(")|");
			builder.Append(extbuilder);
			return builder.ToString();
		}

		public static bool IsDenyNotSupported(this IMediaCapacitability This)
		{
			// True only when the DenySupported flag is set in Capacitabilities.
			return (This.Capacitabilities & MediaCapacitabilities.DenySupported) == MediaCapacitabilities.DenySupported;
		}
	}
	public static class IMobileStatisticsHelper
	{
		static readonly Object syncRoot = new object();
		/// <summary>
		/// Maps each statistics object to its running loader. Every access holds syncRoot.
		/// </summary>
		static Dictionary<IMobileStatistics, SyncLoader> loaders = new Dictionary<IMobileStatistics, SyncLoader>();
		class SyncLoader
		{
			IMobileStatistics readSync;
			public IAsyncTask loadTask;

			public SyncLoader(IMobileStatistics readSync)
			{
				this.readSync = readSync;
			}

			public IAsyncTask Load(SyncCompletedHandler completed, Object userState)
			{
				// In the combined delegate, OnLoaded runs first and removes the registry entry,
				// and then the caller's handler runs. loadTask is assigned only after LoadStat
				// returns.
				this.loadTask = readSync.LoadStat(new SyncCompletedHandler(OnLoaded) + completed, userState);
				return loadTask;
			}

			void OnLoaded(object sender, SyncCompletedEventArgs e)
			{
				RemoveLoader(this.readSync);
			}
		}

		public static IAsyncTask LoadStat(this IMobileStatistics This)
		{
			return LoadStat(This, SyncLoadKind.Quick, null, null);
		}
		public static IAsyncTask LoadStat(this IMobileStatistics This, SyncLoadKind loadKind)
		{
			return LoadStat(This, loadKind, null, null);
		}
		public static IAsyncTask LoadStat(this IMobileStatistics This, SyncLoadKind loadKind, SyncCompletedHandler completed, Object userState)
		{
			IAsyncTask loadTask = null;
			if (This != null)
			{
				// When a load is already running, its task is returned, and the completed handler
				// and userState of this call are not attached to it.
				loadTask = GetLoadTask(This);
				if (loadTask == null)
				{
					// A Quick request on a statistics item that is not dirtied starts no
					// load. It returns a DummyAsyncTask carrying completed and userState.
					if (!This.StatItem.IsDirtied && loadKind == SyncLoadKind.Quick)
					{
						loadTask = new DummyAsyncTask(true, completed, userState);
					}
					else
						loadTask = AddLoader(This, completed, userState);
				}
			}
			return loadTask;
		}

		private static IAsyncTask AddLoader(IMobileStatistics This, SyncCompletedHandler completed, object userState)
		{
			var loader = new SyncLoader(This);
			lock (syncRoot)
			{
				// The indexer replaces any existing entry for the same object instead of throwing.
				loaders[This] = loader;
			}
			return loader.Load(completed, userState);
		}

		private static IAsyncTask GetLoadTask(IMobileStatistics This)
		{
			lock (syncRoot)
			{
				SyncLoader loader;
				if (loaders.TryGetValue(This, out loader))
				{
					return loader.loadTask;
				}
			}
			return null;
		}

		private static void RemoveLoader(IMobileStatistics This)
		{
			lock (syncRoot)
			{
				loaders.Remove(This);
			}
		}
	}
}
