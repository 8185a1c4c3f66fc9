using ZALRELIN.Device;
using ZALRELIN.Device.iTunesBackupDevice;

namespace MobileTrans
{
	/// <summary>
	/// One playlist of the iTunes music library as a row of the restore list; the first row ("All")
	/// stands for every song and shows their total size.
	/// </summary>
	public class IOSPlayListItem : IListItem
	{
		private IMobileDevice device;
		private PlayListInfo playlistInfo;
		private bool isAll;
		private bool isChecked;

		public IOSPlayListItem (IMobileDevice device, PlayListInfo playlistInfo, bool isAll)
		{
			this.device = device;
			this.playlistInfo = playlistInfo;
			this.isAll = isAll;
		}

		public IMobileDevice Device {
			get { return device; }
		}

		public PlayListInfo PlaylistInfo {
			get { return playlistInfo; }
		}

		public bool IsAll {
			get { return isAll; }
		}

		public string playListName {
			get { return playlistInfo.Name; }
		}

		/// <summary>The size of the playlist's songs, as the selection's size is shown.</summary>
		public string allSize {
			get { return TransferUtils.GetFileSizeStr (playlistInfo.Size, 1000); }
		}

		/// <summary>Whether the user has checked the row.</summary>
		public bool IsPlayListChecked {
			get { return isChecked; }
		}

		public void ResetCheck (bool isChecked)
		{
			this.isChecked = isChecked;
		}
	}
}
