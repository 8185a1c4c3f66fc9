/*
 * Represents one device folder as an album: its AlbumData holds a title, remote path and integer
 * tag, it remembers the item category it was built for, and it owns an MtpMediaList whose entries
 * point back to this album. Both constructors fill the data and create an empty media list, but
 * only the one taking MtpFileInfo sets the tag from the category. Renaming through Title also
 * rewrites the stored path, so path lookups follow the new name.
 */
namespace MTPDevice
{
	internal class MtpAlbum : DataItemBase<MtpAlbum.AlbumData>, IAlbum, IAlbumInfo, IAlbumBase, ITitledItem, IRemoteItem, ISyncItem, IDataItem, IThumbnailSource
	{
		const string TitleSeparator = "TITLE_SEPARATOR";

		#region Member

		MtpMediaList hMedias;
		ItemType hKind;
		MediaFilter hFilter;

		#endregion

		#region Construct

		public MtpAlbum(MtpFileInfo meta, ItemType category)
		{
			Data.Set(0, meta.Name, meta.FullPath);
			hKind = category;
			// The category decides the tag only here; the title-and-path constructor keeps the tag
			// of 0 passed to Set.
			switch (category)
			{
				case ItemType.Videos:
					Data.Tag = 3;
					break;

				case ItemType.HomeVideos:
					Data.Tag = 4;
					break;

				default:
					Data.Tag = 0;
					break;
			}
			hMedias = new MtpMediaList(this);
			hFilter = MediaFilter.None;
		}
		public MtpAlbum(string title, string path, ItemType category)
		{
			Data.Set(0, title, path);
			hKind = category;
			hMedias = new MtpMediaList(this);
			hFilter = MediaFilter.None;
		}
		#endregion

		#region IAlbum Members

		public MtpMediaList Medias
		{
			get { return hMedias; }
		}
		IMediaList IAlbum.Medias
		{
			get { return hMedias; }
		}
		#endregion

		#region IMediaItem Members

		public string Title
		{
			get
			{
				return Data.Title;
			}
			set
			{
				// Assigning the current title again does nothing and leaves the path as it is;
				// otherwise a path D:\Music\Old with title New becomes D:\Music\New.
				if (value != Data.Title)
				{
					Data.Title = value;
					// Renaming rewrites the path as its parent directory combined with the new
					// title, so FindByPath matches the renamed folder path.
					Data.Path = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Data.Path), value);
				}
			}
		}
		public string RemotePath
		{
			get
			{
				return Data.Path;
			}
			set
			{
				Data.Path = value;
			}
		}
		public ItemType Category
		{
			get { return hKind; }
		}
		public MediaKind Kind
		{
			get { return MediaKind.File; }
		}
		#endregion

		#region IMedia Members

		public MediaFilter Filter
		{
			get { return hFilter; }
		}
		public object Tag
		{
			get { return Data.Tag; }
			set
			{
				if (Data != null)
				{
					// The value's string form is parsed, and a failed parse makes TryParse store
					// 0, so setting "abc" resets the tag to 0 while 7 or "7" stores 7.
					bool isOk = int.TryParse(value.ToString(), out Data.Tag);
				}
			}
		}

		public AsyncResult SyncItem(ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object userData)
		{
			return null;
		}

		public AsyncResult GetThumbnail(DestinationInfo target, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			return null;
		}

		#endregion

		#region Sub-class

		public class AlbumData : ItemData
		{
			public int Tag;
			public string Title;
            public string Path;
			public void Set(int tag, string title, string path)
			{
				Tag = tag;
				Title = title;
				this.Path = path;
			}
		}
		#endregion
	}
}
