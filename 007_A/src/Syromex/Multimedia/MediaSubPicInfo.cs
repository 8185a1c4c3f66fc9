/*
 * Describes one subpicture stream, built from a plain native stream info, from an
 * ISubPicStreamInfo, or by copying an IMediaSubPicInfo. Each of the three constructors sets
 * Bitrate and Length to 0. CodecName is taken from the source's description, not its name.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaSubPicInfo : IMediaSubPicInfo
	{
		public MediaSubPicInfo(IStreamInfo streamInfo)
		{
			Id				= streamInfo.GetID();
			FourCC			= streamInfo.GetFourCC();
			CodecName		= streamInfo.GetDescription();
			Bitrate			= 0;
			Length			= 0;
			// A plain stream info supplies the language as description text, and the subpicture
			// type is derived from the stream type below.
			Language		= streamInfo.GetLanguageDesc();
			switch (streamInfo.GetType())
			{
				case AV_STREAM_TYPE.SUBPIC_INTERNAL:
					SubPicType = Multimedia.SubPicType.Internal;
					break;
				case AV_STREAM_TYPE.SUBPIC_EXTERNAL:
					SubPicType = Multimedia.SubPicType.External;
					break;
				// Any other stream type is treated as internal.
				default:
					SubPicType = Multimedia.SubPicType.Internal;
					break;
			}
		}

		public MediaSubPicInfo(ISubPicStreamInfo streamInfo)
		{
			Id			= streamInfo.GetID();
			FourCC		= streamInfo.GetFourCC();
			CodecName	= streamInfo.GetDescription();
			Bitrate		= 0;
			Length		= 0;
			Language	= streamInfo.GetLanguage();
			SubPicType	= streamInfo.GetSubPicType();	
		}

		public MediaSubPicInfo(IMediaSubPicInfo streamInfo)
		{
			Id			= streamInfo.Id;
			FourCC		= streamInfo.FourCC;
			CodecName	= streamInfo.CodecName;
			// Only the copy constructor sets CodecDescription; the other two leave it null.
			CodecDescription = streamInfo.CodecDescription;
			Bitrate		= 0;
			Length		= 0;
			Language	= streamInfo.Language;
			SubPicType	= streamInfo.SubPicType;
		}

		#region IMediaSubPicInfo Support

		public int Id
		{
			get;
			private set;
		}

		public uint FourCC
		{
			get;
			private set;
		}

		public string CodecName
		{
			get;
			private set;
		}

		public string CodecDescription
		{
			get;
			private set;
		}

		public int Bitrate
		{
			get;
			private set;
		}

		public double Length
		{
			get;
			private set;
		}

		public SubPicType SubPicType
		{
			get;
			private set;
		}

		public string Language
		{
			get;
			private set;
		}
		#endregion
	}
}
