/*
 * Finds and parses every backup folder under the per-user MobileSync backup location, and holds
 * shared static music-transfer state. That state is one lazily built music-capable
 * iTunesBackupDevice, a playlist list, selected playlist ids and a music selection map.
 * GetMusicDevice blocks until the device's music manager has loaded, then pairs the device with a
 * snapshot of PlayList. MusicDevice, PlayListInfo and MusicDetail are plain holders for that
 * result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Common.Tasks;

namespace ZALRELIN.Device.iTunesBackup
{
    public static class BackupDiretoryManager
    {
		static List<long> transferPlaylistIds = new List<long>();
		static iTunesBackupDevice iTunesDevice = null;
		static Dictionary<MusicDetail, bool> transferMusics;
		static IAsyncTask getPlayListTask = null;
		static List<PlayListInfo> playList;
		
        /// <summary>
        /// The base folder depends on the OS: under the personal folder outside Windows, under
        /// roaming application data on Windows. Each subfolder is kept only if ParseBackupInfo
        /// returns true, and a missing base folder yields an empty array.
        /// </summary>
        public static IBackupFileInfo[] GetAllBackupDiretoryInfo()
        {
			List<IBackupFileInfo> backupDiretoryInfoList = new List<IBackupFileInfo>();
			string appdataPath;	
			if (!ZALRELIN.Common.OSUtils.IsWindows)
				appdataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal),"Library/Application Support/MobileSync/Backup");
			else
				appdataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Apple Computer\MobileSync\Backup");
				
			if (Directory.Exists(appdataPath))
			{
				string[] backupDiretoryList = Directory.GetDirectories(appdataPath);
				
				foreach (var backupDiretory in backupDiretoryList)
				{
					BackupDiretoryInfo backupDiretoryInfo = new BackupDiretoryInfo(backupDiretory);
					bool ret = backupDiretoryInfo.ParseBackupInfo();
					if (ret) backupDiretoryInfoList.Add(backupDiretoryInfo);
				}
			}
			return backupDiretoryInfoList.ToArray();
        }
		
		/// <summary>
		/// The device is built once and shared across calls. If a load is already running, its task
		/// is awaited; any state other than Loaded starts a new load and blocks until it finishes.
		/// </summary>
		public static MusicDevice GetMusicDevice()
		{
			if(iTunesDevice == null){
				BackupDiretoryInfo backupDiretoryInfo = new BackupDiretoryInfo("x:\\");
				iTunesDevice = new iTunesBackupDevice(backupDiretoryInfo,true);
			}
			
			if(iTunesDevice.MusicManager.SyncState == SyncState.Loading){
				getPlayListTask.WaitDone();
			}else if(iTunesDevice.MusicManager.SyncState != SyncState.Loaded){
				getPlayListTask = iTunesDevice.MusicManager.Load(null,null);
				getPlayListTask.WaitDone();
			}
				
			// ToArray copies the current PlayList, so later changes to the list don't reach this
			// MusicDevice.
			MusicDevice mDevice = new MusicDevice(iTunesDevice,PlayList.ToArray());

			return mDevice;
		}
		
		public static List<PlayListInfo> PlayList{
			get{
				if(playList == null)
					playList = new List<PlayListInfo>();
				return playList;
			}
		}
		
		public static List<long> TransferPlaylistIds{
			get{ return transferPlaylistIds;}
		}
		
		public static Dictionary<MusicDetail,bool> TransferMusics{
			get{ 
				if(transferMusics == null)
					transferMusics = new Dictionary<MusicDetail,bool>();
				return transferMusics; 
			}
		}
		
		/// <summary>
		/// Ids of zero or below are ignored, and adding skips duplicates. Calling
		/// ResetPlaylist(true, 5) twice leaves one 5, and ResetPlaylist(false, 5) then removes it.
		/// </summary>
		public static void ResetPlaylist(bool isAdd, long id){
			
			if(isAdd){
				if(!transferPlaylistIds.Contains(id) && id > 0)
					transferPlaylistIds.Add(id);
				
			}else{
				if(id>0)
					transferPlaylistIds.Remove(id);
			}
		}
		
		/// <summary>
		/// Replaces the shared map by reference. Passing null makes the next TransferMusics read
		/// create a new empty map.
		/// </summary>
		public static void SetTransferMusics(Dictionary<MusicDetail,bool> dic){
			transferMusics = dic;
		}
    }
	
	public class MusicDevice
	{
		private PlayListInfo[] playLists;
		private IMobileDevice device;
		public MusicDevice(IMobileDevice device,PlayListInfo[] playLists)
		{
			this.playLists = playLists;
			this.device = device;
		}
		
		public PlayListInfo[] PlayLists{
			get{
				return playLists;
			}
		}
		
		public IMobileDevice Device{
			get{
				return device;
			}
		}
		
	}
	
	public class PlayListInfo
	{
		private long Id;
		private string name = string.Empty;
		private MusicDetail[] musics = new MusicDetail[0];

		public PlayListInfo(long id,string playListName, MusicDetail[] tracks)
		{
			Id = id;
			name = playListName;
			musics = tracks;
		}

		public long ID{
			get{return Id;}
		}
		
		public string Name{
			get{return name;}
		}

		public int MusicCount{
			get{return musics.Length;}
		}
		
		/// <summary>
		/// Recomputed on each read: tracks of sizes 3 and 4 give 7, and no tracks give 0.
		/// </summary>
		public long Size{
			get{
				long total = 0;
				foreach(MusicDetail m in musics)
				{
					total += m.Size;
				}
				return total;
			}
		}
		
		public MusicDetail[] Musics{
			get{ return musics; }
		}
	}
	
	public class MusicDetail
	{
		private int id;
		private long size;
		public MusicDetail(int id, long size){
			this.id = id;
			this.size = size;
		}
		
		public int ID{
			get{ return id; }
		}
		
		public long Size{
			get{ return size; }
		}
	}
}
