/*
 * Audio counterpart of the video stream selection, with program, stream and direct-copy settings
 * but no substream.
 */
namespace A
{
	public class FRM : IAudioDecodeParams
	{
		public FRM()
		{
		}
		/// <summary>
		/// Null when ProgramID and StreamID are 0 and DirectCopy is false. Otherwise the three
		/// values are copied into a new StreamSelection.
		/// </summary>
		public StreamSelection I()
		{
			if (this.ProgramID != 0 || (this.StreamID != 0 || this.DirectCopy))
			{
				StreamSelection result = new StreamSelection();
				result.Z = this.ProgramID;
				result.AB = this.StreamID;
				result.I = this.DirectCopy;
				return result;
			}
			return null;
		}
		/// <summary>
		/// 0 matches any program and accepts the first audio stream found there.
		/// </summary>
		public int ProgramID
		{
			get
			{
				return this.programId;
			}
			set
			{
				this.programId = value;
			}
		}
		public int StreamID
		{
			get
			{
				return this.streamId;
			}
			set
			{
				this.streamId = value;
			}
		}
		public bool DirectCopy
		{
			get
			{
				return this.directCopy;
			}
			set
			{
				this.directCopy = value;
			}
		}
		private int programId;
		private int streamId;
		private bool directCopy;
	}
}
