/*
 * Holds the media files of one album; AddFile creates each file with that album as owner and the
 * given connection and appends it without checking for duplicates.
 */
namespace MTPDevice
{
	internal partial class MtpMediaList : ZALRELIN.Device.DataItemList<MtpMedia, IMedia>, IMediaList, System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
	{
		#region Member

		MtpAlbum album;

		#endregion

		#region Construct

		public MtpMediaList(MtpAlbum album)
		{
			this.album = album;
		}

		#endregion

		#region Methods
		public IMedia GetMedia(string key)
		{
			// Lookups by key always use the Movies category, the one every MtpMedia reports.
			return GetMedia(key, ZALRELIN.Device.MediaCategoryType.Movies);
		}

		public IMedia AddFile(MtpFileInfo meta, MtpConnection connection)
		{
			var file = new MtpMedia(album, connection, meta);
			Add(file);
			return file;
		}

		#endregion

		#region IMediaList

		void IMediaList.Clear()
		{
			base.Clear();
		}

		bool IMediaList.Remove(IMedia media)
		{
			return base.Remove(media);
		}

		void IMediaList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IMedia IMediaList.this[int index]
		{
			get { return base[index]; }
		}

		#endregion
	}
}
