/*
 * Wraps an RFB record that stands for one playlist item, referring to a media id and an order
 * value. Item ids come from the static counter _id, which all instances share. The loading
 * constructor raises the counter to any larger loaded id, and the creating constructor takes the
 * next value. The Checked and NL values live only in fields of the object and are not part of the
 * record.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	using Utilities;

	/// <summary>
	/// Object for playlist item
	/// </summary>
	class PlaylistItemEntry : DeviceObject<RFB>, OCI, IObjectIdentifiable, IDeviceItem, ISyncItem
	{
		#region Fields

		private PlaylistEntry _playlist;
		private IPlayableMediaInfo _type;
		/// <summary>
		/// Static, so a single counter serves items across all playlists in the process.
		/// </summary>
		static private int _id;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private bool _checked;

		#endregion
        
        #region Constructors

		public PlaylistItemEntry(PlaylistEntry playlist, RFB item)
		{
			_playlist = playlist;
			BT = item;
			// Loading ids 4 and then 12 moves _id to 12; a later new item gets 13.
			if (BT.Id > _id)
				_id = (int)BT.Id;
		}

		public PlaylistItemEntry(PlaylistEntry playlist, long id)
		{
			_playlist = playlist;
            // Stores the media id that the item refers to; the item's own Id comes from the shared
            // counter.
            BT.MediaId = id;
			BT.Id = ++_id;
		}

		static PlaylistItemEntry()
		{
		}
		

		#endregion

		#region IListMediaItemItem

		/// <summary>
		/// The id of the media the item points to, not the item's own id.
		/// </summary>
		public object KL
		{
			get { return BT.MediaId; }
		}
		/// <summary>
		/// Position value stored in the record's Order.
		/// </summary>
		public int LL
		{
			get
			{
				return BT.Order;
			}
			set
			{
				BT.Order = value;
			}
		}
		#endregion

        /// <summary>
        /// Internal identifier of item
        /// </summary>
        object IObjectIdentifiable.TB
        {
            get { return BT.Id; }
        }
        /// <summary>
        /// Narrows the long record Id to int on read.
        /// </summary>
        public int TB
        {
            get
            {
                return (int)BT.Id;
            }
            set
            {
                BT.Id = value;
            }
        }

		/// <summary>
		/// Held only in the field, so it is not part of the saved RFB.
		/// </summary>
		public bool Checked
		{
			get
			{
				return _checked;
			}
			set
			{
				_checked = value;
			}
		}

		/// <summary>
		/// Also kept only in memory.
		/// </summary>
		public IPlayableMediaInfo NL
		{
			get
			{
				return _type;
			}
			set
			{
				_type = value;
			}
		}

		/// <summary>
		/// Passes the sync to the inherited AB.
		/// </summary>
		IDeviceTask ISyncItem.AB(SyncItemCompletedHandler complite, object parametr)
		{
			return AB(complite, parametr);
		}
	}
}
