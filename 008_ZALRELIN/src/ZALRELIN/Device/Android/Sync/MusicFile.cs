/*
 * Represents one audio track on the device, keeping its attributes in a FileData record inherited
 * from SyncItemBase. A file is built either from an AudioNode during a load, or from an id, name
 * and URL with the Reserve flag as a placeholder that a later load matches by URL.
 * CreateSubmitTask turns a Deleted or Modified state into an AudioQuery packet, and the response
 * handlers accept the change or adjust the URL. ReplaceAsync uploads new content through
 * MediaDataTasks and refreshes the fields from the scan result. mFieldChanged carries the Reserve
 * and Uploading markers that MusicDevice and the callbacks read and clear.
 */
using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android.Sync
{
	/// <summary>
	/// 音频文件
	/// </summary>
	internal class MusicFile : SyncItemBase<MusicFile.FileData>, IMusicFile, IMediaFile, IThumbnailSource, IDownloadable, IStreamSource, ISyncItem, ISubmitItem, IReplaceable, IKeyedItem
	{
		private MusicDevice mDevice;
		/// <summary>
		/// Starts with the editable tag fields; Reserve and Uploading are added and removed at
		/// runtime.
		/// </summary>
		private MediaFieldFlag mFieldChanged = MediaFieldFlag.Name | MediaFieldFlag.Album | MediaFieldFlag.Artist | MediaFieldFlag.Genre | MediaFieldFlag.Year;


		#region 构造

		/// <summary>
		/// 构造
		/// </summary>
		internal MusicFile(MusicDevice mDevice, AudioNode mNode, CategoryFile mAlbum, CategoryFile mArtist, CategoryFile mGenre)
		{
			this.mDevice = mDevice;
			Update(mNode, mAlbum, mArtist, mGenre);
		}

		/// <summary>
		/// 构造
		/// </summary>
		internal MusicFile(MusicDevice mDevice, int id, string name, string url, DateTime dateCreated, DateTime dateModified)
		{
			this.mDevice = mDevice;
			attrData = new FileData(id, name, url, dateCreated, dateModified);
			// The Reserve flag makes MusicDevice keep this file across a reload until a device
			// entry with the same path replaces its data.
			mFieldChanged |= MediaFieldFlag.Reserve;
		}

		#endregion


		#region 私有方法

		internal void Update(AudioNode mNode, CategoryFile mAlbum, CategoryFile mArtist, CategoryFile mGenre)
		{
			attrData.Update(mNode, mAlbum, mArtist, mGenre);
		}

		internal void Update(MediaScanResponse.MediaNode mNode)
		{
			attrData.Update(mNode);
		}

		public AsyncJob ReplaceAsync(IFileSource source, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			// The source must be a LocalFileSource, or the cast throws; its length is stored
			// before the upload starts.
			attrData.fileSize = ((LocalFileSource)source).Length;
			mFieldChanged |= MediaFieldFlag.Uploading;

			// Delegate.Combine invokes the delegates in order, so Replace_Callback updates this
			// item before the caller's callback runs.
			AsyncCallbackHandler callback = (AsyncCallbackHandler)Delegate.Combine(new AsyncCallbackHandler(Replace_Callback), asyncCallback);
			AsyncJob mResult = mDevice.Tasks.MediaDataTasks.ReplaceAsync(Url, source, callback, asyncState);
			return mResult;
		}

		private void Replace_Callback(object sender, AsyncResultArgs args)
		{
			// Both flags are cleared whatever the outcome; the data is refreshed only for a
			// ScanTask sender, a successful result and an item that is not Detached.
			mFieldChanged &= ~MediaFieldFlag.Reserve;
			mFieldChanged &= ~MediaFieldFlag.Uploading;
			ScanTask task = sender as ScanTask;
			if (task != null)
			{
				if (args.Status == AsyncStatus.Succeeded && State != ItemState.Detached)
				{
					if (task.Response != null && task.Response.mediascanner != null)
					{
						Update(task.Response.mediascanner);
					}
					// Accepting afterwards keeps the scan's values from showing up as pending
					// changes.
					AcceptChanges();
				}
			}
		}

		public AsyncJob GetThumbnailAsync(FileTarget target, Size size, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			return mDevice.Tasks.MediaDataTasks.GetThumbnailAsync(attrData.id, size, Url, target, MediaType, asyncCallback, asyncState);
		}

		public AsyncJob SetArtworkAsync(IFileSource source, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			throw new NotSupportedException();
		}

		public AsyncJob DownloadAsync(FileTarget target, AsyncCallbackHandler asyncCallback, object asyncState)
		{
			return mDevice.Tasks.MediaDataTasks.DownloadAsync(Url, target, asyncCallback, asyncState);
		}

		public Stream OpenStream(StreamMode mode, FileOptions options)
		{
			return mDevice.Tasks.MediaDataTasks.OpenStream(Url, mode, options);
		}

		internal void ClearReserve()
		{
			mFieldChanged &= ~MediaFieldFlag.Reserve;
		}

		public AsyncJob SubmitAsync(ItemCallbackHandler itemCallback, object asyncState)
		{
			ItemTask task = CreateSubmitTask(itemCallback, asyncState);
			if (task != null)
			{
				task.Start(mDevice.Connection);
			}
			return task;
		}

		/// <summary>
		/// Only Deleted and Modified items with a nonzero Id get a packet task. A deleted item with
		/// Id 0 is accepted locally, and the callback reports a successful Delete. Every other
		/// case, including Modified with Id 0, returns null.
		/// </summary>
		public ItemTask CreateSubmitTask(ItemCallbackHandler itemCallback, object asyncState)
		{
			ItemState state = State;
			if (state == ItemState.Deleted)
			{
				if (Id != 0)
				{
					return CreatePacketTask(MediaAction.remove, new IQResponseEventHandler(Remove_Response), itemCallback, asyncState);
				}
				AcceptChanges();
				if (itemCallback != null)
				{
					itemCallback.Invoke(this, new ItemResultArgs(asyncState, this, AsyncStatus.Succeeded, 0, string.Empty, SyncOperation.Delete));
				}
			}
			else if (state == ItemState.Modified)
			{
				if (Id != 0)
				{
					return CreatePacketTask(MediaAction.update, new IQResponseEventHandler(Update_Response), itemCallback, asyncState);
				}
			}
			return null;
		}

		private ItemTask CreatePacketTask(MediaAction action, IQResponseEventHandler handler, ItemCallbackHandler itemCallback, object asyncState)
		{
			// ToNode fills only the fields the current state needs.
			AudioNode node = attrData.ToNode(State);
			IQPacket packet = new IQPacket(IQPacketType.set, new AudioQuery(action, node));
			return new PacketItemTask((ISyncItem)this, packet, handler, itemCallback, asyncState);
		}

		private void Remove_Response(object sender, IQResponseEventArgs args)
		{
			// An error whose text starts and ends with the two resource strings is turned into
			// success and the deletion is accepted; any other error stays an error.
			if (args.State == default(IQResponseType))
			{
				string errorText = args.ErrorText;
				if (!string.IsNullOrEmpty(errorText))
				{
					bool notExist = errorText.StartsWith(ResourceStrings.Get(5529), StringComparison.InvariantCultureIgnoreCase) && errorText.EndsWith(ResourceStrings.Get(5550));
					if (notExist)
					{
						args.State = IQResponseType.response;
						AcceptChanges();
					}
				}
			}
		}

		private void Update_Response(object sender, IQResponseEventArgs args)
		{
			if (args.State == IQResponseType.response)
			{
				// After a rename succeeds, the URL is rebuilt from its old directory, the new name
				// and the old extension. For example, /music/a.mp3 renamed to b becomes
				// /music/b.mp3, and the change is then accepted so it is not submitted again.
				string extension = Path.GetExtension(attrData.url);
				string newUrl = Utils.CombinePath(Utils.GetDirectoryName(attrData.url), attrData.name + extension);
				if (newUrl != attrData.url)
				{
					BeginEdit();
					attrData.url = newUrl;
					EndEdit();
					AcceptChanges();
				}
			}
		}

		public void Remove()
		{
			base.Delete();
		}

		#endregion

		#region [ Media ] 实现

		/// <summary>
		/// The int id is boxed to serve as the key object.
		/// </summary>
		object IKeyedItem.Id
		{
			get { return attrData.id; }
		}

		public int Id
		{
			get { return attrData.id; }
		}

		public string Name
		{
			get { return attrData.name; }
			set { attrData.name = value; }
		}

		public string FileName
		{
			get { return attrData.fileName; }
		}

		public string ExtensionName
		{
			get { return attrData.extension; }
		}

		public string Url
		{
			get { return attrData.url; }
		}

		public double Duration
		{
			get { return attrData.duration; }
		}

		public long Size
		{
			get { return attrData.fileSize; }
		}

		public string MimeType
		{
			get { return attrData.mimeType; }
		}

		public StorageLocation Location
		{
			get { return attrData.location; }
		}

		public DateTime DateCreated
		{
			get { return attrData.dateCreated; }
		}

		public DateTime DateModified
		{
			get { return attrData.dateModified; }
		}

		public string Artist
		{
			get { return attrData.artist; }
			set { attrData.artist = value; }
		}

		public string Album
		{
			get { return attrData.album; }
			set { attrData.album = value; }
		}

		public string Genre
		{
			get { return attrData.genre; }
			set { attrData.genre = value; }
		}

		public int Year
		{
			get { return attrData.year; }
			set { attrData.year = value; }
		}

		public MediaType MediaType
		{
			get { return attrData.mediaType; }
		}

		/// <summary>
		/// MusicDevice reads this to find reserved files when a load starts.
		/// </summary>
		public MediaFieldFlag FieldChanged
		{
			get { return mFieldChanged; }
		}

		public MediaCategoryType CategoryType
		{
			get { return attrData.categoryType; }
		}

		#endregion

		public class FileData : ItemDataBase
		{
			public int id;
			public string name;
			public string fileName;
			public string extension;
			public string url;
			public double duration;
			public long fileSize;
			public string mimeType;
			public DateTime dateCreated;
			public DateTime dateModified;
			public string album;
			public string artist;
			public string genre;
			public int year;
			/// <summary>
			/// Every track defaults to device storage and the Music media and category types.
			/// </summary>
			public StorageLocation location = StorageLocation.Device;
			public MediaType mediaType = MediaType.Music;
			public MediaCategoryType categoryType = MediaCategoryType.Music;

			public FileData()
			{
			}

			public FileData(int id, string name, string url, DateTime dateCreated, DateTime dateModified)
			{
				this.id = id;
				this.name = name;
				this.url = url;
				this.fileName = Path.GetFileName(url);
				// The leading dot is removed, so a.mp3 gives mp3.
				this.extension = Path.GetExtension(url).TrimStart('.');
				this.dateCreated = dateCreated;
				this.dateModified = dateModified;
			}

			internal void Update(AudioNode node, CategoryFile mAlbum, CategoryFile mArtist, CategoryFile mGenre)
			{
				id = node.id;
				name = node.name;
				// Milliseconds become seconds: 215000 gives 215.0.
				duration = (double)node.duration / 1000d;
				fileSize = node.filesize;
				dateCreated = Utils.ToDateTime(node.addtime);
				dateModified = Utils.ToDateTime(node.lastmodified);
				// A missing category gives an empty string, but a CategoryFile whose Name is null
				// gives null, and ToNode then sends no node for it.
				album = mAlbum == null ? string.Empty : mAlbum.Name;
				artist = mArtist == null ? string.Empty : mArtist.Name;
				genre = mGenre == null ? string.Empty : mGenre.Name;
				year = node.year;
				mimeType = node.mimetype;
				// If a path call throws, the error is logged and the fields assigned before it
				// keep their new values.
				try
				{
					url = node.path;
					fileName = Path.GetFileName(url);
					if (string.IsNullOrEmpty(node.name))
					{
						// An empty device name falls back to the file name without its extension.
						name = Path.GetFileNameWithoutExtension(url);
					}
					extension = Path.GetExtension(url).TrimStart('.');
				}
				catch (Exception ex)
				{
					Log.Error(ResourceStrings.Get(5671), ex);
				}
			}

			internal void Update(MediaScanResponse.MediaNode node)
			{
				id = node.id;
				duration = node.duration / 1000d;
				fileSize = node.size;
				dateCreated = Utils.ToDateTime(node.addtime);
				dateModified = Utils.ToDateTime(node.lastmodified);
				// The same resource string that CategoryFile refuses as a name maps to an empty
				// string here.
				album = node.album != null && node.album.name != ResourceStrings.Get(5690) ? node.album.name : string.Empty;
				artist = node.artist != null && node.artist.name != ResourceStrings.Get(5690) ? node.artist.name : string.Empty;
				genre = node.genre != null && node.genre.name != ResourceStrings.Get(5690) ? node.genre.name : string.Empty;
				year = node.year;
				mimeType = node.mediatype;
				// Name and path are overwritten only when the scan supplies non-empty values;
				// fileName is not updated here.
				if (!string.IsNullOrEmpty(node.name))
				{
					name = node.name;
				}
				if (!string.IsNullOrEmpty(node.path))
				{
					try
					{
						url = node.path;
						// Spaces are trimmed from the path before the extension is taken.
						extension = Path.GetExtension(node.path.Trim(' ')).TrimStart('.');
					}
					catch (Exception ex)
					{
						Log.Error(ResourceStrings.Get(5709), ex);
					}
				}
			}

			public AudioNode ToNode(ItemState state)
			{
				AudioNode node = new AudioNode();
				node.id = id;
				if (state == ItemState.Added)
				{
					node.name = name;
					node.path = url;
					// The cast applies before the multiply, so the fraction is dropped: 215.7
					// seconds gives 215000.
					node.duration = (long)duration * 1000L;
					node.size = fileSize;
					node.addtime = Utils.ToTimestamp(dateCreated);
					node.lastmodified = Utils.ToTimestamp(dateModified);
					node.mimetype = mimeType;
				}
				// Modified items send the id, name, categories and year; Added items also send the
				// path, size, times and MIME type.
				if (state == ItemState.Added || state == ItemState.Modified)
				{
					node.name = name;
					if (album != null)
					{
						node.album = new MediaCategoryNode();
						node.album.name = album;
					}
					if (artist != null)
					{
						node.artist = new MediaCategoryNode();
						node.artist.name = artist;
					}
					if (genre != null)
					{
						node.genre = new MediaCategoryNode();
						node.genre.name = genre;
					}
					node.year = year;
				}
				return node;
			}
		}
	}
}
