/*
 * Builds an indexed list of video stream descriptions from a native stream list or from another
 * IMediaVideoInfos. Every source entry gets a slot, but only video streams are filled. Other slots
 * stay null, so DefaultVideoStream has to scan past them.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaVideoInfos : IMediaVideoInfos
	{
		IMediaVideoInfo[] list;
		
		public MediaVideoInfos(IStreamInfos streamInfos)
		{
			int count = 0;
			if(streamInfos != null)
			{
				count = streamInfos.GetCount();
			}
			list = new MediaVideoInfo[count];
			for (int i = 0; i < count; i++)
			{
				IStreamInfo streamInfo = streamInfos.GetItem(i);
				if (streamInfo.GetType() != AV_STREAM_TYPE.VIDEO)
				{
					continue;
				}
				
				// The native pointer is read into a managed CWSVideoInfo before the wrapper is
				// built.
				IntPtr videoInfoPtr = streamInfo.GetVideoInfo();
				CWSVideoInfo vinfo = (CWSVideoInfo)Marshal.PtrToStructure(videoInfoPtr, typeof(CWSVideoInfo));
				list[i] = new MediaVideoInfo(streamInfo, vinfo);
			}
		}

		public MediaVideoInfos(IMediaVideoInfos streamInfos)
		{
			int count = 0;
			// A null source list yields an empty list, and null entries stay null in the copy.
			if(streamInfos != null)
			{
				count = streamInfos.Count;
			}
			list = new MediaVideoInfo[count];
			for (int i = 0; i < count; i++)
			{
				if (streamInfos[i] != null)
				{
					list[i] = new MediaVideoInfo(streamInfos[i]);
				}
			}
		}

		#region IMediaVideoInfos Support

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

		public IMediaVideoInfo this[int index]
		{
			get
			{
				return list[index];
			}
		}
		#endregion
	}
}
