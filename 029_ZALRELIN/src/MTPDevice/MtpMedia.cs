/*
 * Wraps one media file on the device: MediaData copies name, extension, path, size and times from
 * the MtpFileInfo once at construction, and the object keeps its owning album and the connection
 * used for transfers. Export, Import and OpenStream each hand the remote path to that connection,
 * which does the work. Movie metadata such as year, genre, director and summaries is not stored,
 * so getters return 0 or empty strings and setters discard the value. Replace and SyncItem throw
 * NotSupportedException, and GetThumbnail returns an already completed result without touching the
 * connection.
 */
using System;
using System.IO;

namespace MTPDevice
{
	internal class MtpMedia : DataItemBase<MtpMedia.MediaData>, IMedia, IVideoInfo, IMovieInfo, IGenreInfo, IFileInfo, ITitledItem, IRemoteItem, ICategoryItem, IDataItem, IThumbnailSource, IExportable, IImportable, ISyncItem, IStreamSource
	{
		#region Member

		IAlbum hAlbum;
		MtpConnection hConnection;

		#endregion

		#region Construct

		public MtpMedia(IAlbum album, MtpConnection connection, MtpFileInfo meta)
		{
			hAlbum = album;
			hConnection = connection;
			Data.Set(meta);
		}

		#endregion

		#region Transfer

		public AsyncResult Export(DestinationInfo target, ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			return hConnection.Export(RemotePath, target, completedHandler, userData);
		}

		public AsyncResult Import(SourceInfo source, ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			return hConnection.Import(RemotePath, source, completedHandler, userData);
		}

		public AsyncResult GetThumbnail(DestinationInfo target, System.Drawing.Size size, ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			return new CompletedAsyncResult(false, completedHandler, userData);
		}

		public AsyncResult Replace(SourceInfo source, ZALRELIN.Device.SyncCompletedHandler completedHandler, object userData)
		{
			throw new NotSupportedException();
		}

		#endregion

		#region IMediaItem Members

		public IAlbum Album
		{
			get { return hAlbum; }
		}

		/// <summary>
		/// Title can be changed in memory only; FileName and RemotePath keep the names read from
		/// the device.
		/// </summary>
		public string Title
		{
			get
			{
				return Data.Title;
			}
			set
			{
				Data.Title = value;
			}
		}

		public string FileName
		{
			get { return Data.FileName; }
		}

		public string Extension
		{
			get { return Data.Extension; }
		}

		public string RemotePath
		{
			get
			{
				return Data.RemotePath;
			}
		}

		public long Size
		{
			get { return Data.Size; }
		}

		public DateTime Created
		{
			get { return Data.Created; }
		}

		public DateTime Modified
		{
			get { return Data.Modified; }
		}

		public ContentKind ContentKind
		{
			get { return Data.ContentKind; }
		}
		#endregion

		#region IMedia Members

		public MediaFilter Filter
		{
			get { return MediaFilter.None; }
		}

		public ZALRELIN.Device.MediaType Type
		{
			get { return Data.Type; }
		}

		public ZALRELIN.Device.MediaCategoryType Category
		{
			// Every item reports Movies whatever its ContentKind, the same category
			// MtpMediaList.GetMedia(key) searches.
			get { return ZALRELIN.Device.MediaCategoryType.Movies; }
		}

		public object Tag
		{
			get { return Data.Tag; }
		}

        public System.Drawing.Size FrameSize
        {
            get
            {
                return System.Drawing.Size.Empty;
            }
        }
        public double FrameRate
        {
            get
            {
                return Data.FrameRate;
            }
        }
        public int Year
        {
            get
            {
                return 0;
            }
            set
            {
            }
        }
        public string Genre
        {
            get
            {
                return string.Empty;
            }
        }
        public string Director
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }
        public string Description
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }
        public string Summary
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

		public AsyncResult SyncItem(ZALRELIN.Device.SyncItemCompletedHandler completedHandler, object userData)
		{
			throw new NotSupportedException();
		}

		public Stream OpenStream(StreamMode mode, FileOptions options)
		{
			return hConnection.OpenStream(RemotePath, mode, options);
		}

		#endregion

		#region Sub-class

		public class MediaData : ItemData
		{
			const string VideoPathMarker = "VIDEO_PATH_MARKER";

			public int Tag;
			public string Title;
			public string FileName;
			public string Extension;
            public string RemotePath;
            public long Size;
			public double FrameRate;
			public DateTime Created;
			public DateTime Modified;
            public ContentKind ContentKind = ContentKind.Video;
            public ZALRELIN.Device.MediaType Type = ZALRELIN.Device.MediaType.Video;

			public void Set(MtpFileInfo meta)
			{
				Tag = 0;
				// For clip.mp4 this gives Title clip, FileName clip.mp4 and Extension mp4 without
				// the dot; a name with no extension gives an empty Extension.
				Title = Path.GetFileNameWithoutExtension(meta.Name);
				FileName = meta.Name;
				Extension = Path.GetExtension(meta.Name).TrimStart('.');
				FrameRate = 0d;
				RemotePath = meta.FullPath;
				Size = meta.Size;
				// Created and Modified are both taken from meta.Modified, so they start out equal.
				Created = meta.Modified;
				Modified = meta.Modified;
				// A path containing VideoPathMarker anywhere, matched case-sensitively, is marked
				// Video; every other path becomes Audio, replacing the field's Video default.
				ContentKind = meta.FullPath.Contains(VideoPathMarker) ? ContentKind.Video : ContentKind.Audio;
			}
		}
		#endregion
	}
}
