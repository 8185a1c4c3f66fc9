namespace A
{
	public class ERM : IVideoDecodeParams
	{
		public ERM()
		{
		}
		/// <summary>
		/// Returns null when every field is at its default (0 or false), so the decoder gets no
		/// explicit selection. Otherwise all four values are copied, for example ProgramID 0 with
		/// StreamID 3 gives a selection with Z=0, AB=3.
		/// </summary>
		public StreamSelection I()
		{
			if (this.ProgramID != 0 || (this.StreamID != 0 || (this.DirectCopy || this.SubStreamID != 0)))
			{
				StreamSelection result = new StreamSelection();
				result.Z = this.ProgramID;
				result.AB = this.StreamID;
				result.I = this.DirectCopy;
				result.BB = this.SubStreamID;
				return result;
			}
			return null;
		}
		/// <summary>
		/// 0 means no specific program; LoadStreams then accepts a video stream from any program.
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
		/// <summary>
		/// 0 means take the first video stream of a matching program.
		/// </summary>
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
		public int SubStreamID
		{
			get
			{
				return this.subStreamId;
			}
			set
			{
				this.subStreamId = value;
			}
		}
		private int programId;
		private int streamId;
		private bool directCopy;
		private int subStreamId;
	}
}
