/*
 * Builds an indexed list of audio stream descriptions, either from a native stream list or by
 * copying another IMediaAudioInfos. The array has one slot per source entry. Slots for streams
 * that are not audio stay null, so each index keeps its position from the source list.
 */
using System;
using System.Runtime.InteropServices;
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaAudioInfos : IMediaAudioInfos
	{
		IMediaAudioInfo[] list;
		public MediaAudioInfos(IStreamInfos streamInfos)
		{
			int count = 0;
			if(streamInfos != null)
			{
				count = streamInfos.GetCount();
			}
			// A null native list gives an empty array instead of an error.
			list = new MediaAudioInfo[count];
			for (int i = 0; i < count; i++)
			{
				IStreamInfo streamInfo = streamInfos.GetItem(i);
				if (streamInfo.GetType() != AV_STREAM_TYPE.AUDIO)
				{
					continue;
				}
				
				// The native pointer is read into a managed CWSAudioInfo before the stream wrapper
				// is built.
				IntPtr audioInfoPtr = streamInfo.GetAudioInfo();
				CWSAudioInfo ainfo = (CWSAudioInfo)Marshal.PtrToStructure(audioInfoPtr, typeof(CWSAudioInfo));
				list[i] = new MediaAudioInfo(streamInfo, ainfo);
			}
		}

		public MediaAudioInfos(IMediaAudioInfos streamInfos)
		{
			int count = 0;
			count = streamInfos.Count;
			list = new MediaAudioInfo[count];
			for (int i = 0; i < count; i++)
			{
				if (streamInfos[i] == null)
				{
					continue;
				}
				list[i] = new MediaAudioInfo(streamInfos[i]);
			}
		}

		#region IMediaAudioInfos Support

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

		public IMediaAudioInfo this[int index]
		{
			get
			{
				return list[index];
			}
		}

		#endregion
	}
}
