/*
 * Gathers a media file's format values, its programs with their streams, and its tag text into one
 * object. The source is a native media info, another IMediaFileInfo, or a native media info plus
 * tags read from the file at a path. Programs are wrapped through MediaProgramInfos, which builds
 * the video, audio and subpicture lists. The Default* properties look only at program 0, and
 * GetDecodeParam combines them into decoder parameters for the default video and audio tracks.
 */
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;
using VirtualFS;

namespace Syromex.Multimedia
{
	public class MediaFileInfo : IMediaFileInfo, IMetaDataInfo
	{
		/// <summary>
		/// Stays null when a constructor receives a null media info; all other fields keep their
		/// defaults too.
		/// </summary>
		private MediaProgramInfos	programs = null;
		private string artist;
		private string title;
		private string trackNumber;
		private string album;
		private string year;
		private string genre;
		private string publisher;
		private ImageData attachImage;
        private byte[] attachdata;
		/// <summary>
		/// Delegates with an empty path, so tags come only from the media info, and only when it
		/// implements IMetaDataInfo.
		/// </summary>
		public MediaFileInfo(IMediaInfo mediaInfo)
			: this(mediaInfo, string.Empty)
		{}
		public MediaFileInfo(IMediaInfo mediaInfo, string path)
		{
			if(mediaInfo!=null)
			{
				FourCC		= mediaInfo.GetFourCC();
				FileName	= mediaInfo.GetFileName();
				Description	= mediaInfo.GetDescription();
				Bitrate		= mediaInfo.GetBitrate();
				Length		= mediaInfo.GetMediaLength();
				programs = new MediaProgramInfos(mediaInfo.GetPrograms());
				// When the media info carries its own tags they are used, and the path is not read
				// at all.
				if(mediaInfo is IMetaDataInfo)
				{
					IMetaDataInfo  metaInfo = mediaInfo as IMetaDataInfo;					
					title = metaInfo.GetTitle();
					artist = metaInfo.GetArtist();
					trackNumber = metaInfo.GetTrackNumber();
					album = metaInfo.GetAlbum();
					year = metaInfo.GetYear();
					genre = metaInfo.GetGenre();
					publisher = metaInfo.GetPublisher();
				}
				else if (!string.IsNullOrEmpty(path))
				{
					// Otherwise, with a non-empty path, each tag is read from the file by its
					// field name, and the reader is disposed when the block ends.
					using (WMMetaDataReader wmMetaDataReader = new WMMetaDataReader(path))
					{
						title = wmMetaDataReader.GetFieldByName("title");
						artist = wmMetaDataReader.GetFieldByName("author");
						album = wmMetaDataReader.GetFieldByName("WM/AlbumTitle");
						trackNumber = wmMetaDataReader.GetFieldByName("WM/Track");
						genre = wmMetaDataReader.GetFieldByName("WM/Genre");
						publisher = wmMetaDataReader.GetFieldByName("WM/Publisher");
						year = wmMetaDataReader.GetFieldByName("WM/Year");
						// Only this branch creates the attached picture; in every other case
						// GetAttachPic returns null.
						attachImage = new ImageData();
                        string MIMEtype;
                        // The picture bytes are held both in attachdata and in the image's Data.
                        attachdata = wmMetaDataReader.GetBinaryFieldName("WM/Picture", out MIMEtype);
                        attachImage.Data = attachdata;
					}
				}
			}
		}

		/// <summary>
		/// The copy constructor rebuilds the program tree through the copy constructors, so the
		/// copy gets its own program and stream list objects, and it copies the text tags.
		/// </summary>
		public MediaFileInfo(IMediaFileInfo mediaInfo)
		{
			if(mediaInfo!=null)
			{
				FourCC		= mediaInfo.FourCC;
				FileName	= mediaInfo.FileName;
				Description	= mediaInfo.Description;
				Bitrate		= mediaInfo.Bitrate;
				Length		= mediaInfo.Length;
				programs = new MediaProgramInfos(mediaInfo.Programs);
				title = mediaInfo.Title;
				artist = mediaInfo.Artist;
				trackNumber = mediaInfo.TrackNumber;
				album = mediaInfo.Album;
				year = mediaInfo.Year;
				genre = mediaInfo.Genre;
				publisher = mediaInfo.Publisher;
			}

		}

		#region IMediaFileInfo Support

		public uint FourCC
		{
			get;
			private set;
		}

		public string	FileName
		{
			get;
			private set;
		}

		public string	Description
		{
			get;
			private set;
		}

		public int		Bitrate
		{
			get;
			private set;
		}

		public double	Length
		{
			get;
			private set;
		}

		public IMediaProgramInfos	Programs
		{
			get
			{
				return programs;
			}
		}

		/// <summary>
		/// Program 0 is the default; an empty program list yields null.
		/// </summary>
		public IMediaProgramInfo	DefaultProgramInfo
		{
			get
			{
				if(programs.Count > 0)
				{
					return programs[0];
				}
				else
				{
					return null;
				}
			}
		}

		public IMediaVideoInfo		DefaultVideoStream
		{
			get
			{
				if(programs.Count > 0)
				{
					// Scans past null slots, which the video list leaves for source entries that
					// are not video, and returns the first real stream.
					for (int i = 0; i < programs[0].VideoStreams.Count; i++)
					{
						if (programs[0].VideoStreams[i] != null)
						{
							return programs[0].VideoStreams[i];
						}
					}
				}
				return null;
			}
		}

		public IMediaAudioInfo		DefaultAudioStream
		{
			get
			{
				// Takes slot 0 of the first program's audio list directly, without scanning for
				// the first non-null entry.
				if(programs.Count > 0 &&
					programs[0].AudioStreams.Count > 0)
				{
					return programs[0].AudioStreams[0];
				}
				else
				{
					return null;
				}
			}
		}

		public IMediaSubPicInfo		DefaultSubPicStream
		{
			get
			{
				// The subpicture list itself is checked for null before its count is read.
				if(programs.Count > 0 &&
                    programs[0].SubPicStreams!=null &&
					programs[0].SubPicStreams.Count > 0)
				{
					return programs[0].SubPicStreams[0];
				}
				else
				{
					return null;
				}
			}
		}

		#endregion

		#region IMetaDataInfo Support
		public string	Title
		{
			get
			{
				return title;
			}
		}

		public string	Artist
		{
			get
			{
				return artist;
			}
		}

		public string	Album
		{
			get
			{
				return album;
			}
		}

		public string	TrackNumber
		{
			get
			{
				return trackNumber;
			}
		}

		public string	Genre
		{
			get
			{
				return genre;
			}
		}

		public string	Year
		{
			get
			{
				return year;
			}
		}

		public string	Publisher
		{
			get
			{
				return publisher;
			}
		}

		/// <summary>
		/// The Get* methods return the same fields as the properties, for callers that use the
		/// IMetaDataInfo method form.
		/// </summary>
		public string	GetArtist()
		{
			return artist;
		}

		public string	GetTitle()
		{
			return title;
		}

		public string	GetTrackNumber()
		{
			return trackNumber;
		}

		public string	GetAlbum()
		{
			return album;
		}

		public string	GetYear()
		{
			return year;
		}

		public string	GetGenre()
		{
			return genre;
		}

		public string	GetPublisher()
		{		
			return publisher;
		}
			
		public ImageData GetAttachPic()
		{
			return attachImage;
		}			

		#endregion
		
		/// <summary>
		/// Fills only parameters that arrive as null, so a caller's existing video or audio
		/// parameters are left as they are. Nothing is set when the file has no program.
		/// </summary>
		public void GetDecodeParam(ref DecParam videoDecParam, ref DecParam audioDecParam)
		{
		
			IMediaProgramInfo program = DefaultProgramInfo;
			if (program != null)
			{
				IMediaVideoInfo videoInfo = DefaultVideoStream;
				if(videoInfo != null && videoDecParam == null)
				{
					videoDecParam = new DecParam();
					// Size records the marshaled size of the parameter structure.
					videoDecParam.Size = Marshal.SizeOf(videoDecParam);
					videoDecParam.ProgramID = program.ID;
					// Track and SubTrack start at -1. Track is then set to the stream id, and
					// SubTrack stays -1 unless a default subpicture stream exists. Example:
					// program 2 with video id 1 and no subpictures gives ProgramID 2, Track 1,
					// SubTrack -1.
					videoDecParam.Track	= -1;
					videoDecParam.SubTrack = -1;
					videoDecParam.Track = videoInfo.Id;
					IMediaSubPicInfo subpicInfo = DefaultSubPicStream;
					if(subpicInfo != null)
					{
						videoDecParam.SubTrack = subpicInfo.Id;
					}
				}
				IMediaAudioInfo audioInfo = DefaultAudioStream;
				// Audio parameters use the same program id and the default audio stream's id, and
				// SubTrack stays -1.
				if (audioInfo != null && audioDecParam == null)
				{
					audioDecParam = new DecParam();
					audioDecParam.Size = Marshal.SizeOf(audioDecParam);
					audioDecParam.ProgramID = program.ID;
					audioDecParam.Track	= -1;
					audioDecParam.SubTrack = -1;
					audioDecParam.Track = audioInfo.Id;		
				}
			}
		}
	}
}
