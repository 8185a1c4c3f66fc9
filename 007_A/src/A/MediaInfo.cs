/*
 * Copies probed media descriptions into managed objects. MediaInfo holds file-level values and
 * text tags, ProgramCollection holds one ProgramInfo per program, and each ProgramInfo holds its
 * video, audio and subtitle stream collections. Each level can be built from the engine's
 * interfaces or copied from another instance of the matching interface. GetStreamInfo turns the
 * first program's first tracks into the StreamSelection values used when a source is opened or
 * added for encoding.
 */
using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

using Ws;
using Ws.Av;
using Ws.Av.VfW;
using Ws.Xs;
using Ws.Xs.ComTypes;
using Av = Ws.Av;

namespace A
{
	public class MediaInfo : IMediaFileInfo, IMediaTags
	{
		private ProgramCollection programs;
		private string software;
		private string title;
		private string copyright;
		private string track;
		private string comment;
		private string subject;
		private string genre;
		private JBN pictureInfo;
		private byte[] picture;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint fourCC;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string fileName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private string description;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int bitrate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double length;

		public MediaInfo(IProbedMedia info) : this(info, string.Empty) { }
		/// <summary>
		/// With a null info, every field keeps its default. Tags come from the probed object when
		/// it implements IMediaTags; otherwise, and only when a path is given, they are read from
		/// the file.
		/// </summary>
		public MediaInfo(IProbedMedia info, string path)
		{
			if (info != null)
			{
				FourCC = info.GetFourCC();
				FileName = info.GetFileName();
				Description = info.GetDescription();
				Bitrate = info.GetBitrate();

				Length = info.GetLength();

				programs = new ProgramCollection(info.GetPrograms());

				IMediaTags stm = info as IMediaTags;
				if (stm != null)
				{
					title = stm.GetTitle();
					software = stm.GetSoftware();
					copyright = stm.GetCopyright();
					track = stm.GetTrack();
					comment = stm.GetComment();
					subject = stm.GetSubject();
					genre = stm.GetGenre();
				}
				else if (!string.IsNullOrEmpty(path))
				{
					// The path branch reads each tag by its four-character key and also loads the
					// picture with its descriptor. It is the only place that sets pictureInfo, so
					// FB returns null in every other case.
					using (WindowsMediaTags fs = new WindowsMediaTags(path))
					{
						title = fs.GetString("INAM");
						software = fs.GetString("ISFT");
						track = fs.GetString("ITRK");
						copyright = fs.GetString("ICOP");
						subject = fs.GetString("ISBJ");
						genre = fs.GetString("IGNR");
						comment = fs.GetString("ICMT");


						pictureInfo = new JBN();
						string name;
						picture = fs.GetBinary("IPIC", out name);
						pictureInfo.Data = picture;
					}
				}
			}
		}
		/// <summary>
		/// Copies the values and rebuilds the program tree from another instance; the picture is
		/// not copied.
		/// </summary>
		public MediaInfo(IMediaFileInfo other)
		{
			if (other != null)
			{
				FourCC = other.FourCC;
				FileName = other.FileName;
				Description = other.Description;
				Bitrate = other.Bitrate;
				Length = other.Length;
				programs = new ProgramCollection(other.Programs);
				title = other.Title;
				software = other.Software;
				copyright = other.Copyright;
				track = other.Track;
				comment = other.Comment;
				subject = other.Subject;
				genre = other.Genre;
			}
		}

		/// <summary>
		/// Fills only selections passed in as null, so a caller can fix one kind and have the other
		/// chosen. Nothing is filled when there is no program, and a kind that has no stream stays
		/// null.
		/// </summary>
		public void GetStreamInfo(ref StreamSelection video, ref StreamSelection audio)
		{
			IProgramDescription qb = FirstProgram;
			if (qb != null)
			{
				MZM str = FirstVideoStream;
				if (str != null && video == null)
				{
					video = new StreamSelection();
					video.I = System.Runtime.InteropServices.Marshal.SizeOf(video);
					video.Z = qb.ID;
					video.AB = -1;
					video.BB = -1;
					video.AB = str.Id;
					ISubtitleStreamInfo str2 = FirstSubPictureStream;
					if (str2 != null)
					{
						video.BB = str2.Id;
					}
				}
				NZM nzm = FirstAudioStream;
				if (nzm != null && audio == null)
				{
					audio = new StreamSelection();
					audio.I = System.Runtime.InteropServices.Marshal.SizeOf(audio);
					audio.Z = qb.ID;
					audio.AB = -1;
					audio.BB = -1;
					audio.AB = nzm.Id;
				}
			}
		}

		public uint FourCC
		{
			get { return fourCC; }
			private set { fourCC = value; }
		}
		public string FileName
		{
			get { return fileName; }
			private set { fileName = value; }
		}
		public string Description
		{
			get { return description; }
			private set { description = value; }
		}

		public int Bitrate
		{
			get { return bitrate; }
			private set { bitrate = value; }
		}
		public double Length
		{
			get { return length; }
			private set { length = value; }
		}
		public IProgramCollection Programs
		{
			get { return programs; }
		}

		public IProgramDescription FirstProgram
		{
			get
			{
				if (programs.Count > 0)
				{
					return programs[0];
				}
				return null;
			}
		}

		/// <summary>
		/// Searches for the first non-null slot because VideoStreamCollection leaves the slots of
		/// non-video streams empty.
		/// </summary>
		public MZM FirstVideoStream
		{
			get
			{
				if (programs.Count > 0)
				{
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
		/// <summary>
		/// Unlike video, this takes slot 0 directly, with no null check.
		/// </summary>
		public NZM FirstAudioStream
		{
			get
			{
				if (programs.Count > 0)
				{
					if (programs[0].AudioStreams.Count > 0)
					{
						return programs[0].AudioStreams[0];
					}
				}
				return null;
			}
		}
		public ISubtitleStreamInfo FirstSubPictureStream
		{
			get
			{
				if (programs.Count > 0)
				{
					// SubPicStreams is checked for null before its count is read.
					if (programs[0].SubPicStreams != null)
					{
						if (programs[0].SubPicStreams.Count > 0)
						{
							return programs[0].SubPicStreams[0];
						}
					}
				}
				return null;
			}
		}
		public string Title
		{
			get { return title; }
		}
		public string Software
		{
			get { return software; }
		}
		public string Track
		{
			get { return track; }
		}
		public string Copyright
		{
			get { return copyright; }
		}
		public string Subject
		{
			get { return subject; }
		}
		public string Comment
		{
			get { return comment; }
		}
		public string Genre
		{
			get { return genre; }
		}

		public string GetSoftware() { return software; }
		public string GetTitle() { return title; }
		public string GetCopyright() { return copyright; }
		public string GetTrack() { return track; }
		public string GetComment() { return comment; }

		public string GetSubject() { return subject; }
		public string GetGenre() { return genre; }

		public JBN FB() { return pictureInfo; }
	}

	public class ProgramCollection : IProgramCollection
	{
		private ProgramInfo[] programs;

		/// <summary>
		/// Builds one ProgramInfo per index up front, so Count is fixed at construction and
		/// indexing is a plain array read.
		/// </summary>
		public ProgramCollection(IDemuxPrograms source)
		{
			int e = source.GetCount();
			programs = new ProgramInfo[e];
			for (int i = 0; i < e; i++)
			{
				programs[i] = new ProgramInfo(source.GetProgram(i));
			}
		}
		public ProgramCollection(IProgramCollection source)
		{
			int e = source.Count;
			programs = new ProgramInfo[e];
			for (int i = 0; i < e; i++)
			{
				programs[i] = new ProgramInfo(source[i]);
			}
		}

		public int Count
		{
			get { return programs.Length; }
		}

		public IProgramDescription this[int index]
		{
			get { return programs[index]; }
		}
	}

	public class ProgramInfo : IProgramDescription
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int id;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private double length;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int bitrate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IVideoStreamCollection videoStreams;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private IAudioStreamCollection audioStreams;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ISubtitleStreamCollection subPicStreams;

		/// <summary>
		/// The out variable iw is reused: it first carries the video streams, then is overwritten
		/// with the audio streams before TZM is built.
		/// </summary>
		public ProgramInfo(IDemuxProgram source)
		{
			ID = source.GetId();
			Length = source.GetLength();
			Bitrate = source.GetBitrate();
			IDemuxStreams iw;
			int e = source.GetVideoStreams(out iw);
			VideoStreams = new VideoStreamCollection(iw);
			int iz = source.GetAudioStreams(out iw);
			AudioStreams = new TZM(iw);

			IDemuxStreams iw2;
			int ia = source.GetSubtitleStreams(out iw2);
			SubPicStreams = new UZM(iw2);
		}
		public ProgramInfo(IProgramDescription other)
		{
			ID = other.ID;
			Length = other.Length;
			Bitrate = other.Bitrate;
			VideoStreams = new VideoStreamCollection(other.VideoStreams);
			AudioStreams = new TZM(other.AudioStreams);
			SubPicStreams = new UZM(other.SubPicStreams);
		}

		public int ID
		{
			get { return id; }
			private set { id = value; }
		}
		public double Length
		{
			get { return length; }
			private set { length = value; }
		}
		public int Bitrate
		{
			get { return bitrate; }
			private set { bitrate = value; }
		}
		public IVideoStreamCollection VideoStreams
		{
			get { return videoStreams; }
			private set { videoStreams = value; }
		}
		public IAudioStreamCollection AudioStreams
		{
			get { return audioStreams; }
			private set { audioStreams = value; }
		}

		public ISubtitleStreamCollection SubPicStreams
		{
			get { return subPicStreams; }
			private set { subPicStreams = value; }
		}
	}

	public class VideoStreamCollection : IVideoStreamCollection, IStreamCollection
	{
		private MZM[] streams;

		/// <summary>
		/// Slot i mirrors stream i of the source. Streams whose type is not video are skipped and
		/// their slots stay empty, which is why FirstVideoStream searches for a non-null entry. A
		/// null source yields zero streams.
		/// </summary>
		public VideoStreamCollection(IDemuxStreams source)
		{
			int e = 0;
			if (source != null)
			{
				e = source.GetCount();
			}
			streams = DGN.I(e);
			for (int i = 0; i < e; i++)
			{
				IDemuxedStream mi = source.GetStream(i);
				MediaStreamType type = mi.GetStreamType();
				if (type != MediaStreamType.Video)
				{
					continue;
				}

				System.IntPtr p = mi.GetVideoFormat();
				// The engine's format pointer is marshalled into a VideoStreamFormat value, which
				// is passed with the stream to WZM.
				VideoStreamFormat eb1 = FGN.I(System.Runtime.InteropServices.Marshal.PtrToStructure(p, typeof(VideoStreamFormat)));
				streams[i] = new WZM(mi, eb1);
			}
		}
		public VideoStreamCollection(IVideoStreamCollection other)
		{
			int num2 = 0;
			if (other != null)
			{
				num2 = other.Count;
			}
			streams = DGN.I(num2);
			for (int i = 0; i < num2; i++)
			{
				// Empty slots in the source collection stay empty in the copy, so the indices stay
				// aligned.
				if (other[i] != null)
				{
					streams[i] = new WZM(other[i]);
				}
			}
		}

		public int Count
		{
			get { return (int)CGN.I(streams); }
		}

		LZM IStreamCollection.this[int index]
		{
			get { return streams[index]; }
		}

		public MZM this[int index]
		{
			get { return streams[index]; }
		}
	}
}
