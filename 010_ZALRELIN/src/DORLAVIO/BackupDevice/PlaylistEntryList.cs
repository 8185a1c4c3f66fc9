using System;
using System.Xml.Serialization;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
    using Utilities;

	/// <summary>
	/// Playlist's collection from playlist database
	/// </summary>
	class PlaylistEntryList : PUB<PlaylistEntry, LCI>, KCI
	{
		#region Fields
		
		/// <summary>
		/// The backup whose RC reads and writes the playlist data.
		/// </summary>
		private XZ _backup;

		private const string PlaylistFileName = "Playlist.list";

		// Field uses how autoincrement id
		private int _lastId;
		#endregion

		#region Constructors
		internal PlaylistEntryList(XZ backup)
		{
			_backup = backup;
		}
		#endregion

		#region sync methods
		protected override bool XQ(ITK operation, object parameters)
		{
			// The list is cleared first, so a reload replaces the entries instead of adding to
			// them. If the read returns null, the list ends up empty and the method still returns
			// true.
			base.ListClear();
			PFB playlistSerial = _backup.RC.NHB<PFB>(KHB.I(1437));
            
            if (playlistSerial != null)
			{
				foreach (QFB playlist in playlistSerial.Playlists)
				{
					PlaylistEntry myPlaylist = new PlaylistEntry(this, playlist);
					base.ListAdd(myPlaylist);
					// After a load, _lastId holds the largest id. Loaded ids of 3, 9 and 5 leave
					// it at 9, so the next playlist gets 10.
					_lastId = Math.Max(_lastId, myPlaylist.TB);
					// The playlist's changes are accepted before its items are added, and each
					// item then accepts its own changes.
					myPlaylist.AU();

					foreach (RFB item in playlist.Items)
					{
						PlaylistItemEntry playlistItem = new PlaylistItemEntry(myPlaylist, item);
						myPlaylist.HBB.ListAdd(playlistItem);
						playlistItem.AU();
					}
				}
			}
			return true;
		}

		protected override bool IR(ITK operation, object parameters)
		{
			PFB playlistSerial = new PFB();
			// Each QFB is read through PlaylistEntry.BT, which fills in that playlist's current
			// items.
			playlistSerial.Playlists = base.GetRecords<QFB>();
			
            bool result = _backup.RC.NHB(
                KHB.I(1437), 
                playlistSerial);
			// When the write fails, changes are not accepted and stay pending.
			if (result)
			{
				base.AcceptChanges();
			}
			return result;
		}
		#endregion


		#region IPlaylists
		LCI KCI.OD(object id)
		{
			// The unboxing cast means id has to be a boxed int; a boxed long throws
			// InvalidCastException.
			return OD((int)id);
		}

		/// <summary>
		/// A linear scan that returns the first playlist with that id, or null when none matches.
		/// </summary>
		public PlaylistEntry OD(int id)
		{
			foreach (PlaylistEntry playlist in this)
			{
				if (playlist.TB == id)
				{
					return playlist;
				}
			}
			return null;
		}

		public LCI I(string name)
		{
			PlaylistEntry playlist = new PlaylistEntry(this, name);
			// Pre-increment: with _lastId at 7, the new playlist gets 8.
			playlist.TB = ++_lastId;
			this.Add(playlist);
			return playlist;
		}
		bool KCI.QN(LCI value)
		{
			return base.Contains(value);
		}

		void KCI.Clear()
		{
			base.Clear();
		}

		bool KCI.RN(LCI value)
		{
			return base.Remove(value);
		}
		void KCI.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		LCI KCI.get_SN(int index)
		{
			return base[index];
		}
		#endregion
	}
}
