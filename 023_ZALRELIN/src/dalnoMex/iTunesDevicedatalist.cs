/*
 * Provides song items and a song list tied to one iPhoneDataItem rather than to the whole data
 * set. The list creates songs with its own iPhoneDataItem, appends them and finds them by TrackId.
 * Its sync members mirror those of the album list but report low priority.
 */
#region Using directives

using System;
using ZALRELIN.Device;
using ZALRELIN.Collections;
using System.Collections.Generic;
using Dalnomex.FileSystem;
using Dalnomex.Utilities;

#endregion

namespace dalnoMex
{
	#region iTunesSongDataItem

	internal class iTunesSongDataItem : DataItem<XSongItem>, ISongItem
	{
		iPhoneDataItem	myData;

		public iTunesSongDataItem(iPhoneDataItem data, string title) : base(title)
		{
			myData			= data;

			// Uses the same id scheme as new data items: a non-negative XId from a Random seeded
			// by a Guid's hash, with no check against other songs.
			XId			    = new Random(Guid.NewGuid().GetHashCode()).Next();
		}

		internal iTunesSongDataItem(iPhoneDataItem data, XSongItem xdataItem) : base(xdataItem)
		{
			myData			= data;
		}

		#region ISyncItem Member

		public IAsyncOperation BeginSync(SyncItemCompletedHandler callback, object state)
		{
			throw new System.NotImplementedException();
		}


        internal AsyncOperation AsyncBeginSync(SyncItemCompletedHandler callback, object state)
        {
            return null;
        }
		/// <summary>
		/// Adds nothing to the base copy, so DataItem alone decides what gets copied.
		/// </summary>
		public override void CopyTo(object obj)
		{
			base.CopyTo(obj);
		}

		#endregion

    }

	#endregion

	#region iTunesSongDataList
	internal class iTunesSongDataList : DataItemList<iTunesSongDataItem, ISongItem>, ISongList, ISupportSync
	{
		iPhoneDataItem	myData;
		SyncState		mySyncState;

		internal iTunesSongDataList(iPhoneDataItem data)
		{
			myData		= data;
		}

		/// <summary>
		/// Resets the sync state to Unknown together with emptying the list.
		/// </summary>
		internal void ClearList()
		{
			mySyncState	= SyncState.Unknown;
			ListClear();
		}

		#region ISongList Member

		/// <summary>
		/// The new song shares this list's iPhoneDataItem and is appended before it is returned.
		/// </summary>
		public ISongItem CreateSongItem(string title)
		{
			iTunesSongDataItem		songItem	= new iTunesSongDataItem(myData, title);
			Add(songItem);
			return songItem;
		}

        /// <summary>
        /// Scans in list order and returns the first song with the given TrackId, or null when none
        /// matches.
        /// </summary>
        public ISongItem GetSongById(int id)
        {
            foreach (iTunesSongDataItem item in this)
            {
                if (item.TrackId == id) return item;
            }
            return null;
        }
        #endregion

		#region ISupportSync member

		public IAsyncOperation BeginSync2(SyncCompletedHandler callback, object state)
		{
			throw new System.NotImplementedException();
		}

		private void iTunesSongDataList_SyncCompleted(object sender, SyncCompletedEventArgs e)
		{
			if(e.Result == ErrorCode.Success)
				mySyncState		= SyncState.CompletedOK;
			else
				mySyncState		= SyncState.CompletedWithError;
		}

		public IAsyncOperation BeginSync(SyncCompletedHandler callback, object state)
		{
			return BeginSync(callback, null, state);
		}

		public IAsyncOperation BeginSync(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
		{
			throw new System.NotImplementedException();
		}

		public AsyncOperation AsyncBeginSync(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
		{
			throw new System.NotImplementedException();
		}

		public SyncCapabilities Capabilities
		{
			get {return SyncCapabilities.ReadWrite;}
		}

		public SyncState SyncState
		{
			get
			{
				return mySyncState;
			}
			// Only this assembly can set the state; outside code can only read it.
			internal set
			{
				mySyncState = value;
			}
		}

		public SyncPriority Priority
		{
			// Low priority here, where the data list and album list report High.
			get {return SyncPriority.Low;}
		}
        #endregion


        /// <summary>
        /// These explicit ISongList members forward to the base list; the indexer returns the
        /// stored song typed as ISongItem.
        /// </summary>
        void ISongList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        ISongItem ISongList.this[int index]
        {
            get { return base[index]; }
        }
    }

    #endregion
}
