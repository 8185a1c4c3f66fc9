/*
 * Base for the audio and video stream descriptions, holding the id, FourCC, codec name and
 * description, bitrate and length. One constructor reads these through the native IStreamInfo
 * getters; the other copies them from an existing IMediaStreamInfo. The setters are protected, so
 * derived classes may also set them.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaStreamInfo : IMediaStreamInfo
	{
		public MediaStreamInfo(IStreamInfo streamInfo)
		{
			Id			= streamInfo.GetID();
			FourCC		= streamInfo.GetFourCC();
			CodecName	= streamInfo.GetName();
			CodecDescription = streamInfo.GetDescription();
			Bitrate		= streamInfo.GetBitRate();
			Length		= streamInfo.GetLength();
		}
		public MediaStreamInfo(IMediaStreamInfo streamInfo)
		{
			Id			= streamInfo.Id;
			FourCC		= streamInfo.FourCC;
			CodecName	= streamInfo.CodecName;
			CodecDescription = streamInfo.CodecDescription;
			Bitrate		= streamInfo.Bitrate;
			Length		= streamInfo.Length;
		}
		#region IMediaStreamInfo Support

		public int Id
		{
			get;
			protected set;
		}

		public uint FourCC
		{
			get;
			protected set;
		}

		public string CodecName
		{
			get;
			protected set;
		}

		public string CodecDescription
		{
			get;
			protected set;
		}

		public int Bitrate
		{
			get;
			protected set;
		}

		public double Length
		{
			get;
			protected set;
		}

		#endregion
	}
}
