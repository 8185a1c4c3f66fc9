/*
 * Wraps a QFB playlist record together with its own PlaylistItemEntryList of item entries. The BT
 * getter copies the current child records into the record's Items on every read, so anything that
 * saves playlists through BT also saves their items. AU accepts changes on the playlist and then
 * on its child list. ND copies the title, parent, order, category, type, kind and smart data from
 * an LCI source, and copies the timestamps only when they pass the NKB.I check.
 */
using System;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Drawing;

using ZALRELIN.Device;

namespace DORLAVIO.BackupDevice
{
	/// <summary>
	/// Object from playlist database
	/// </summary>
	class PlaylistEntry : DeviceObject<QFB>, LCI, HHK, AYH, IEditableTitle, IRecordTitle, ITimestampedItem, IObjectIdentifiable, IDeviceItem, ISyncItem
	{
		#region Fields

		/// <summary>
		/// The owning playlist collection.
		/// </summary>
		private PlaylistEntryList _backup;
		/// <summary>
		/// The child list; each constructor creates it and passes this entry as its owner.
		/// </summary>
		private PlaylistItemEntryList _inPlaylist;

		/// <summary>
		/// A fixed format that OB returns; no code here changes it.
		/// </summary>
		private QXH _phtoType = QXH.PNG;

		#endregion

		#region Constructors

		internal PlaylistEntry(PlaylistEntryList backup, QFB item)
		{
			_backup = backup;
			_inPlaylist = new PlaylistItemEntryList(this);
			BT = item;
		}

		/// <summary>
		/// Sets only the title; PlaylistEntryList.I assigns the id right after construction.
		/// </summary>
		internal PlaylistEntry(PlaylistEntryList backup, string name)
		{
			_backup = backup;
			_inPlaylist = new PlaylistItemEntryList(this);
			BT.Title = name;
		}

		#endregion

		public override void ND(object value)
		{
			base.ND(value);
			// When LLB.I returns null, only the base copy takes place.
			LCI item = LLB.I(value);
			if (item != null)
			{
				BT.Title = ((IEditableTitle)item).Title;
				// ParentId is copied only when MLB.I gives a non-null result for the source's TS.
				// The value is then cast to long, so it has to unbox as a long.
				if (MLB.I(item.TS) != null)
				{
					BT.ParentId = (long)item.TS;
				}
				BT.PlayOrder = item.JL;
				BT.Category = item.Category;
				BT.Type = item.UI;
				BT.Kind = item.Kind;
				BT.SmartCriteria = item.GL;
				BT.SmartInfo = item.HL;
				// A timestamp is copied, after conversion by Util.I, only when NKB.I accepts it
				// against DateTime.MinValue. Otherwise the record keeps its current time.
				if (NKB.I(item.RB, DateTime.MinValue))
				{
					BT.AddedTime = Util.I(item.RB);
				}
				if (NKB.I(item.SB, DateTime.MinValue))
				{
					BT.ModifiedTime = Util.I(item.SB);
				}
			}
		}

		public override QFB BT
		{
			get
			{
				// Items is rebuilt from _inPlaylist on each read. PlaylistEntryList.IR depends on
				// this when it collects QFB records.
				QFB item = base.BT;
				item.Items = _inPlaylist.GetRecords<RFB>();
				return item;
			}
		}

        public override void AU()
		{
			// The playlist accepts its own changes first and its item list second.
			base.AU();
			_inPlaylist.AcceptChanges();
		}

		public IDeviceTask HB(IDataTarget file, Size min, SyncCompletedHandler complete, object parameters)
		{
			// Always returns null; no thumbnail task is created for a playlist.
			return null;
		}

        object IObjectIdentifiable.TB
        {
            get { return BT.Id; }
        }

		#region IListMediaItem
		/// <summary>
		/// Narrows the record's Id to int when reading and widens it when writing, so ids above
		/// int.MaxValue do not survive the read.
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
		public string Title
		{
			get
			{
				return BT.Title;
			}
			set
			{
				BT.Title = value;
			}
		}

		public BYH Kind
		{
			get
			{
				return BT.Kind;
			}
		}

		public MCI UI
		{
			get
			{
				return BT.Type;
			}
		}
		public QXH OB
		{
			get
			{
				return _phtoType;
			}
		}

		public EYH Category
		{
			get
			{
				return BT.Category;
			}
		}

		#endregion

		#region IPlaylist
		PCI LCI.HBB
		{
			get { return _inPlaylist; }
		}

        /// <summary>
        /// The same list as LCI.HBB, typed so that the loader can call ListAdd on it.
        /// </summary>
        public PlaylistItemEntryList HBB
		{
			get { return _inPlaylist; }
		}

		private long TS
		{
			get
			{
				return BT.ParentId;
			}
		}

		object LCI.TS
		{
			get { return BT.ParentId; }
		}

		/// <summary>
		/// A bit test against the BYH.IsSmart flag, so other flags in Kind do not change the
		/// result.
		/// </summary>
		public bool IL
		{
			get
			{
				return ((int)Kind & (int)BYH.IsSmart) == (int)BYH.IsSmart;
			}
		}

		public byte[] GL
		{
			get
			{
				return BT.SmartCriteria;
			}
		}

		public byte[] HL
		{
			get
			{
				return BT.SmartInfo;
			}
		}

		public DateTime RB
		{
			get
			{
				return BT.AddedTime;
			}
		}
		public DateTime SB
		{
			get
			{
				return BT.ModifiedTime;
			}
		}
		public int JL
		{
			get
			{
				return BT.PlayOrder;
			}
		}
		#endregion

		/// <summary>
		/// Passes the sync to the inherited AB.
		/// </summary>
		IDeviceTask ISyncItem.AB(SyncItemCompletedHandler complite, object parametr)
		{
			return AB(complite, parametr);
		}


	}
}
