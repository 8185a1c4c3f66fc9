/*
 * The list of item entries owned by a single PlaylistEntry, exposed as PCI. Creating an item adds
 * a new PlaylistItemEntry for a media id. QL and SL find and remove items by their item id. OL
 * calls the owning playlist's BAB after insert, modify or delete changes while that playlist's FAB
 * equals IWH.USB.
 */
using System;
using System.Collections.Generic;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	/// <summary>
	/// Playlist object collection
	/// </summary>
	class PlaylistItemEntryList : ZALRELIN.Device.DataItemList<PlaylistItemEntry, OCI>, PCI
	{
		#region Fields
		/// <summary>
		/// The playlist that owns this list; new items are attached to it.
		/// </summary>
		private PlaylistEntry _backup;
		#endregion

		#region Constructors
		public PlaylistItemEntryList(PlaylistEntry backup)
		{
			_backup = backup;
		}
		#endregion

		#region gallery changed handler

		protected override void OL(NWH e)
		{
			base.OL(e);
			switch (e.I)
			{
				case JWH.Insert:
				case JWH.Modify:
				case JWH.Delete:
					// Other change kinds are ignored, and these three act only when FAB equals
					// IWH.USB.
					if (_backup.FAB == IWH.USB)
					{
						_backup.BAB();
					}
					break;
			} 
		}
		#endregion

		OCI PCI.I(object id)
		{
			// The cast unboxes id as long, so a boxed int throws InvalidCastException.
			PlaylistItemEntry playlistItem = new PlaylistItemEntry(_backup, (long)id);
			this.Add(playlistItem);
			return playlistItem;
		}

        public OCI QL(object id)
        {
		    foreach (PlaylistItemEntry item in this)
		    {
                // int.Equals(object) is true only for a boxed int of the same value, so a boxed
                // long 5 does not match item 5.
                if (item.TB.Equals(id))
                {
                    return item;
                }
		    }
		    return null;
        }
		public bool SL(object id)
		{
			// Scans from the end and removes only the last item with a matching id. It returns
			// false when there is none.
			for (int i = this.Count - 1; i >= 0; --i)
			{
				OCI item = this[i];
				if (item.TB.Equals(id))
				{
					base.RemoveAt(i);
					return true;
				}
			}
			return false;
		}

		bool PCI.QN(OCI value)
		{
			return base.Contains(value);
		}

		void PCI.Clear()
		{
			base.Clear();
		}

		bool PCI.RN(OCI value)
		{
			return base.Remove(value);
		}

		void PCI.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		OCI PCI.get_SN(int index)
		{
			return base[index];
		}
	}
}
