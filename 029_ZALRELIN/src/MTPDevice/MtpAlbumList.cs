/*
 * Holds the albums found on a device and looks them up by path or by category. Albums built from
 * device metadata are added only when no album with the same path exists yet, while the
 * name-and-path overload always appends. The default album is the first Videos album, created
 * under the storage root's Video folder the first time it is requested if none exists.
 */
using System;

namespace MTPDevice
{
	internal class MtpAlbumList : ZALRELIN.Device.DataItemList<MtpAlbum, IAlbum>, IAlbumList, System.Collections.ICollection, System.Collections.IEnumerable, IDataItemList
	{
		#region Member

		SymbianMtpDevice hDevice;

		#endregion

		#region Construct

		public MtpAlbumList(SymbianMtpDevice device)
		{
			hDevice = device;
		}

		#endregion

		#region Methods
		public IAlbum AddAlbum(MtpFileInfo meta, ItemType category)
		{
			// FindByPath compares paths ignoring case, so D:\Music and d:\music resolve to the
			// same album.
			IAlbum album = FindByPath(meta.FullPath);
			if (album == null)
			{
				album = new MtpAlbum(meta, category);
				base.Add(album);
			}
			return album;
		}
        public IAlbum AddAlbum(string name, string path, ItemType category)
		{
			IAlbum album = new MtpAlbum(name, path, category);
			base.Add(album);
			return album;
		}
		public MtpAlbum FindVideoAlbum()
		{
			foreach (MtpAlbum album in this)
			{
				if (album.Category == ItemType.Videos)
				{
					return album;
				}
			}
			return null;
		}
		public MtpAlbum FindByPath(string path)
		{
			foreach (MtpAlbum album in this)
			{
				if (String.Compare(album.RemotePath, path, true) == 0)
				{
					return album;
				}
			}
			return null;
		}

		#endregion

		#region IAlbumList

		public MtpAlbum DefaultAlbum
		{
			get
			{
				var album = FindVideoAlbum();
				if (album == null)
				{
                    var pathRoot = MtpPath.Combine(hDevice.Connection.Handler.Key.Storage.RootDirectory, "Video");
					album = new MtpAlbum("New Video", pathRoot, ItemType.Videos);
					// The album is added before Update so later FindVideoAlbum calls return it
					// instead of creating another one.
					Add(album);
					album.Update();
				}
				return album;
			}
		}

		IAlbum IAlbumList.DefaultAlbum
		{
			get { return DefaultAlbum; }
		}

		IAlbum IAlbumList.FindByPath(string path)
		{
			return FindByPath(path);
		}

		void IAlbumList.Clear()
		{
			base.Clear();
		}

		bool IAlbumList.Remove(IAlbum album)
		{
			return base.Remove(album);
		}

		void IAlbumList.RemoveAt(int index)
		{
			base.RemoveAt(index);
		}

		IAlbum IAlbumList.this[int index]
		{
			get { return base[index]; }
		}
		#endregion
	}
}
