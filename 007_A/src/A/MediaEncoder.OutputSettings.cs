/*
 * Wraps the engine's output writer with split-limit settings and a list of produced file names,
 * and defines the progress event data: an encoding step, a percentage and a cancel flag. Every
 * limit setter goes through SetLimit, which records the mode and value and forwards them to the
 * writer.
 */
using System.ComponentModel;

using Ws.Av;
using Ws.Av.VfW;


namespace A
{
	public partial class MediaEncoder : DisposableBase
	{
		public class OutputSettings
		{
			private IEncodeOutput writer;

			private SplitStyle limitMode;
			private uint limitValue = 0;
			internal OutputSettings(IEncodeOutput writer)
			{
				this.writer = writer;
			}

			public void SetLimit(SplitStyle mode, uint value)
			{
				limitMode = mode;
				limitValue = value;
				// Only BySize and ByTime reach the writer; any other mode is recorded in LimitMode
				// and LimitValue but sends nothing.
				switch (mode)
				{
					case SplitStyle.BySize:
						writer.SetSizeLimit(value);
						break;
					case SplitStyle.ByTime:
						writer.SetTimeLimit(value);
						break;
				}
			}
			public void SetTimeLimit(uint milliseconds)
			{
				SetLimit(SplitStyle.ByTime, milliseconds);
			}
			public void SetTimeLimit(double seconds)
			{
				// Seconds become truncated milliseconds: 2.5 gives 2500 and 0.0004 gives 0.
				uint i1 = (uint)(seconds * 1000);
				SetLimit(SplitStyle.ByTime, i1);
			}
			public void SetSizeLimit(uint size)
			{
				SetLimit(SplitStyle.BySize, size);
			}

			public SplitStyle LimitMode
			{
				get { return limitMode; }
			}
			public uint LimitValue
			{
				get { return limitValue; }
			}

			public int Count
			{
				get { return writer.GetFileCount(); }
			}
			public string this[int index]
			{
				get { return writer.GetFileName(index); }
			}
		}
	}

	/// <summary>
	/// OnNotify returns 1 to the engine when a handler sets the inherited Cancel flag on this
	/// object.
	/// </summary>
	public class EncodeProgressEventArgs : CancelEventArgs
	{
		private MediaEncodingStep state;
		private int percent;

		public EncodeProgressEventArgs(MediaEncodingStep state, int percent)
		{
			this.state = state;
			this.percent = percent;
		}

		public MediaEncodingStep State
		{
			get { return state; }
		}
		public int Percent
		{
			get { return percent; }
		}
	}
}
