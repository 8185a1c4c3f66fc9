/*
 * Builds the list of subpicture stream descriptions for a program, either from a native stream
 * list or by copying another list. Unlike the audio and video lists, no entry is skipped, so every
 * slot holds a MediaSubPicInfo.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaSubPicInfos : IMediaSubPicInfos
	{
		IMediaSubPicInfo[] list;
		public MediaSubPicInfos(IStreamInfos streamInfos)
		{
			int count = 0;
			if(streamInfos != null)
			{
				count = streamInfos.GetCount();
			}
			list = new MediaSubPicInfo[count];
			for (int i = 0; i < count; i++)
			{
				IStreamInfo streamInfo = streamInfos.GetItem(i);
				// Streams that implement ISubPicStreamInfo supply their own language and
				// subpicture type. All other streams fall back to the plain-stream constructor,
				// which derives the type from the stream type.
				ISubPicStreamInfo subPicStreamInfo = streamInfo as ISubPicStreamInfo;
				if(subPicStreamInfo != null)
				{
					list[i] = new MediaSubPicInfo(subPicStreamInfo);
				}
				else
				{
					list[i] = new MediaSubPicInfo(streamInfo);
				}
			}
		}
		public MediaSubPicInfos(IMediaSubPicInfos streamInfos)
		{
			int count = 0;
			count = streamInfos.Count;
			list = new MediaSubPicInfo[count];
			for (int i = 0; i < count; i++)
			{
				list[i] = new MediaSubPicInfo(streamInfos[i]);
			}
		}

		#region IMediaSubPicInfos Support

		public int Count
		{
			get
			{
				return list.Length;
			}
		}

		IMediaStreamInfo IMediaStreamInfos.this[int index]
		{
			get
			{
				return list[index];
			}
		}

		public IMediaSubPicInfo this[int index]
		{
			get
			{
				return list[index];
			}
		}
		#endregion
	}
}
