/*
 * Describes one program of a media file: its id, length and bitrate, plus separate video, audio
 * and subpicture stream lists. From a native program info, the lists are fetched through out
 * parameters and wrapped. From an IMediaProgramInfo, each list is copied through the list classes'
 * copy constructors.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaProgramInfo : IMediaProgramInfo
	{
		public MediaProgramInfo(IProgramInfo progamInfo)
		{
			ID		= progamInfo.GetID();
			Length	= progamInfo.GetMediaLength();
			Bitrate = progamInfo.GetBitrate();
			IStreamInfos streams;
			// The same out variable serves the video query and then the audio query, so each
			// result is wrapped before the next call overwrites it. A null result becomes an empty
			// list in these wrappers.
			progamInfo.GetVideoStreamInfos(out streams);
			VideoStreams		= new MediaVideoInfos(streams);
			progamInfo.GetAudioStreamInfos(out streams);
			AudioStreams		= new MediaAudioInfos(streams);
			IStreamInfos subPicStreams;
			progamInfo.GetSubPicStreamInfos(out subPicStreams);
			SubPicStreams		= new MediaSubPicInfos(subPicStreams);
		}

		public MediaProgramInfo(IMediaProgramInfo progamInfo)
		{
			ID		= progamInfo.ID;
			Length	= progamInfo.Length;
			Bitrate = progamInfo.Bitrate;
			VideoStreams		= new MediaVideoInfos(progamInfo.VideoStreams);
			AudioStreams		= new MediaAudioInfos(progamInfo.AudioStreams);
			SubPicStreams		= new MediaSubPicInfos(progamInfo.SubPicStreams);
		}

		#region IProgramInfo Support

		public int		ID
		{
			get;
			private set;
		}

		public double	Length
		{
			get;
			private set;
		}

		public int		Bitrate
		{
			get;
			private set;
		}

		public IMediaVideoInfos VideoStreams
		{
			get;
			private set;
		}

		public IMediaAudioInfos AudioStreams
		{
			get;
			private set;
		}

		public IMediaSubPicInfos SubPicStreams
		{
			get;
			private set;
		}

		#endregion
	}
}
