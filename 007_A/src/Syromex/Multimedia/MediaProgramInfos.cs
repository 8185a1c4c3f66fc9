/*
 * Wraps a program list into an array of MediaProgramInfo in source order, either from native
 * program infos or by copying another IMediaProgramInfos. Index 0 is the program that
 * MediaFileInfo treats as the default.
 */
using Syromex.Multimedia.Interfaces;

namespace Syromex.Multimedia
{
	public class MediaProgramInfos : IMediaProgramInfos
	{
		MediaProgramInfo[] list;

		public MediaProgramInfos(IProgramInfos programs)
		{
			int count	= programs.GetCount();
			list = new MediaProgramInfo[count];
			for (int i = 0; i < count; i++)
			{
				// Each MediaProgramInfo queries and wraps its stream lists while it is
				// constructed, so this loop fetches the whole stream tree.
				list[i] = new MediaProgramInfo(programs.GetItem(i));
			}
		}

		public MediaProgramInfos(IMediaProgramInfos programs)
		{
			int count	= programs.Count;
			list = new MediaProgramInfo[count];
			for (int i = 0; i < count; i++)
			{
				list[i] = new MediaProgramInfo(programs[i]);
			}
		}

		#region IMediaProgramInfos Support

		public int Count
		{
			get
			{
				return list.Length;
			}
		}

		public IMediaProgramInfo this[int index]
		{
			get
			{
				return list[index];
			}
		}

		#endregion
	}
}
