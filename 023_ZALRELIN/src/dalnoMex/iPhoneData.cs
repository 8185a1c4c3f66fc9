/*
 * Defines in-memory data items, lists of them, albums that each own such a list, and the list of
 * albums. Each item and list holds a reference to the iPhoneData object it was created for and
 * passes it on to what it creates, so an album, its song list and the items made through that list
 * all share one data object. Lookups by id scan the list in order for a matching TrackId. In this
 * file only album creation assigns a TrackId.
 */
#region Using directives

using System;
using System.IO;
using Dalnomex.Utilities;
using ZALRELIN.Device;
using ZALRELIN.Collections;
using System.Collections.Generic;
using DALNOMEX;

#endregion

namespace dalnoMex
{
	#region iPhoneDataItem

	/// <summary>
	/// A data item bound to one iPhoneData: the public constructor makes a fresh item, while the
	/// internal one wraps an existing XDataItem.
	/// </summary>
	internal class iPhoneDataItem : DataItem<XDataItem>, ISyncItem
	{
		iPhoneData	myData;

		public iPhoneDataItem(iPhoneData data)
		{
			myData			= data;

		    // A new item gets a non-negative pseudo-random XId from a Random seeded by a fresh
		    // Guid's hash; the id is not checked against ids already in use.
		    XId			= new Random(Guid.NewGuid().GetHashCode()).Next();
		}

		/// <summary>
		/// Items built from an existing XDataItem get no new XId here.
		/// </summary>
		internal iPhoneDataItem(iPhoneData data, XDataItem xdataItem) : base(xdataItem)
		{
			myData			= data;
		}

		#region ISyncItem Member

		public IAsyncOperation BeginSync(SyncItemCompletedHandler callback, object state)
		{
			throw new System.NotImplementedException();
		}

		public void CopyTo(object obj)
		{
			// A source that is not an ISyncItem is ignored without error and this item stays
			// unchanged; otherwise the six fields below are copied across.
			ISyncItem	value	= obj as ISyncItem;
			if(value != null)
			{
                Title		= value.Title;
                Category	= value.Category;
                Path		= value.Path;
                Rating		= value.Rating;
                Directory	= value.Directory;
                File		= value.File;
			}
		}

		#endregion

		#region iPhoneDataList Interface

		public iPhoneData iPhoneData
		{
			get {return myData;}
		}

		#endregion

    }

	#endregion

	#region iPhoneDataList
	
	/// <summary>
	/// Reports read-only sync capability and high priority.
	/// </summary>
	internal class iPhoneDataList : DataItemList<iPhoneDataItem, ISyncItem>, ISyncItemList, ISupportSync
	{
		iPhoneData	myData;
		SyncState	mySyncState;

		internal iPhoneDataList(iPhoneData data)
		{
			myData		= data;
		}

		internal void ClearList()
		{
			// Resets the sync state to Unknown together with emptying the list, so the emptied
			// list does not report an earlier result.
			mySyncState	= SyncState.Unknown;
			ListClear();
		}

		public SyncCapabilities Capabilities
		{
			get {return SyncCapabilities.ReadOnly;}
		}

		public SyncState SyncState
		{
			get {return mySyncState;}
		}

		public SyncPriority Priority
		{
			get {return SyncPriority.High;}
		}

		#region ISyncItemList Member

		/// <summary>
		/// The item is created with this list's iPhoneData and appended before it is returned, so
		/// the caller receives an item that is already in the list.
		/// </summary>
		public ISyncItem CreateSyncItem()
		{
			iPhoneDataItem	songItem	= new iPhoneDataItem(myData);
			Add(songItem);
			return songItem;
		}

        /// <summary>
        /// Returns the first item in list order whose TrackId equals id, or null when none matches;
        /// the cost grows with the length of the list.
        /// </summary>
        public ISyncItem GetDataById(int id)
        {
            foreach (iPhoneDataItem item in this)
            {
                if (item.TrackId == id) return item;
            }
            return null;
        }
        #endregion

		#region ISupportSync Member

		public IAsyncOperation BeginSync(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
		{
			throw new System.NotImplementedException();
		}

        public IAsyncOperation BeginSync2(SyncCompletedHandler callback, object state)
        {
            throw new System.NotImplementedException();
        }

        public IAsyncOperation BeginSync(SyncCompletedHandler callback, object state)
		{
			throw new System.NotImplementedException();
		}

        /// <summary>
        /// These explicit interface members forward straight to the base list; the indexer returns
        /// the stored iPhoneDataItem typed as ISyncItem.
        /// </summary>
        void ISyncItemList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        void ISyncItemList.Clear()
        {
            base.Clear();
        }

        ISyncItem ISyncItemList.this[int index]
        {
            get {return base[index];}
        }
		#endregion
	}

	#endregion

	#region AlbumItem

	/// <summary>
	/// An album bound to one iPhoneData; both constructors give it a new iPhoneDataList as its
	/// List, which SongList exposes.
	/// </summary>
	internal class AlbumItem : DataItem<XAlbumItem>, IAlbumItem
	{
		iPhoneData	myData;

		public AlbumItem(iPhoneData data, string title)
		{
			myData			= data;

            List	= new iPhoneDataList(data);

			Title			= title;
		}

		internal AlbumItem(iPhoneData data, XAlbumItem item) : base(item)
		{
			myData			= data;

            List	= new iPhoneDataList(data);
		}

		#region ISyncItem Member

		public IAsyncOperation BeginSync(SyncItemCompletedHandler callback, object state)
		{
			throw new System.NotImplementedException();
		}

		internal AsyncOperation xBeginSync(SyncItemCompletedHandler callback, object state)
		{
			return null;
		}

		public void CopyTo(object obj)
		{
            // Only Title and Category are copied; a source that is not an IAlbumItem leaves the
            // album unchanged.
            IAlbumItem	value	= obj as IAlbumItem;
			if(value != null)
			{
                Title		= value.Title;
                Category	= value.Category;
			}
		}

		#endregion

		#region AlbumItem interface

		public iPhoneData iPhoneData
		{
			get {return myData;}
		}
		public iPhoneDataList SongList
		{
			// The cast holds because both constructors store an iPhoneDataList in List; any other
			// list type stored there would make this cast throw InvalidCastException.
			get {return (iPhoneDataList)List;}
		}

		#endregion
    }

	#endregion

	#region AlbumList

	internal class AlbumList : DataItemList<AlbumItem, IAlbumItem>, IAlbumList, ISupportNewSync
	{
		iPhoneData			myData;
		SyncState		mySyncState;
		/// <summary>
		/// Counter behind album TrackIds; it is separate from the base SyncVersion that
		/// ISupportNewSync reports.
		/// </summary>
		int				itsSyncVersion;

		internal AlbumList(iPhoneData data)
		{
			myData		= data;
		}

		internal void ClearList()
		{
			mySyncState	= SyncState.Unknown;
			ListClear();
		}

		#region IAlbumList Member

		public IAlbumItem CreateAlbumItem(string title)
		{
			AlbumItem	albItem	= new AlbumItem(myData, title);
			// The pre-increment makes ids start at 1. ClearList does not reset this counter, so
			// after two albums and a clear, the next album gets 3.
			albItem.TrackId	= ++itsSyncVersion;
			Add(albItem);
			return albItem;
		}

        public IAlbumItem GetAlbumById(int id)
        {
            foreach (AlbumItem item in this)
            {
                if (item.TrackId == id) return item;
            }
            return null;
        }

#endregion

		#region ISupportNewSync Member

		public IAsyncOperation BeginSync2(SyncCompletedHandler callback, object state)
		{
			throw new System.NotImplementedException();
		}

		public IAsyncOperation BeginSync(SyncCompletedHandler callback, object state)
		{
			return BeginSync(callback, null, state);
		}

		private void AlbumList_SyncCompleted(object sender, SyncCompletedEventArgs e)
		{
			if(e.Result == ErrorCode.Success)
				mySyncState		= SyncState.CompletedOK;
			else
				mySyncState		= SyncState.CompletedWithError;
		}

		public IAsyncOperation BeginSync(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
		{
            throw new System.NotImplementedException();
		}

		public AsyncOperation xBeginSync(SyncCompletedHandler callback, SyncItemCompletedHandler itemCallback, object state)
		{
            throw new System.NotImplementedException();
		}

		/// <summary>
		/// Albums report read-write capability, unlike the read-only data list.
		/// </summary>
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
          // The setter is internal, so only this assembly can change the state that the public
          // getter reports.
          internal set
          {
              mySyncState = value;
          }
        }

		public SyncPriority Priority
		{
			get {return SyncPriority.High;}
		}

        #endregion

        void IAlbumList.RemoveAt(int index)
        {
            base.RemoveAt(index);
        }

        IAlbumItem IAlbumList.this[int index]
        {
          get {return base[index];}
        }

        int ISupportNewSync.SyncVersion
        {
          get {return base.SyncVersion;}
        }
    }

	#endregion

}
