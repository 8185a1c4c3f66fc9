namespace A
{
	/// <summary>
	/// SourceReader under its obfuscated name.
	/// </summary>
	public class CZM : SourceReader
	{
		public CZM(string fileName, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) : base(fileName, mode, video, audio, flags)
		{
		}

		public CZM(string fileName, IEngineFileProvider stream, RCN mode, StreamSelection video, StreamSelection audio, DecodeModel flags) : base(fileName, stream, mode, video, audio, flags)
		{
		}
	}
}
