namespace Syromex.Multimedia
{
	/// <summary>
	/// How the engine opens a source: its own decoders, FFmpeg, a stream the caller supplies, or
	/// the full decode path.
	/// </summary>
	public enum DEC_MODEL
	{
		Inner,
		FFDECODER,
		IStreamSource,
		AVD_MODEL_DECODE,
		MODEL_VIDEO_MOVIE,
	}

	public enum FILE_TYPE
	{
		MEDIA_FILE,
		AUTO_TYPE,
		UNKNOWN,
	}

	/// <summary>
	/// Where a subtitle stream lives: inside the media file or in a file of its own.
	/// </summary>
	public enum SubPicType
	{
		Internal = 0,
		External = 1,
	}

	/// <summary>
	/// Attached picture of a file's tags: its bytes.
	/// </summary>
	public class ImageData
	{
		public byte[] Data;
	}
}

namespace Syromex.Multimedia
{
	/// <summary>
	/// How a picture is fitted into the output size; the ResizeTo kinds also set the display
	/// aspect of the output.
	/// </summary>
	public enum VideoZoomMode
	{
		ResizeTo16_9 = 3,
		ResizeTo4_3 = 4,
	}

	public enum VideoInterpolationMode
	{
	}

	public enum MPEGFormat
	{
	}

	public enum TVNorm
	{
	}

	public enum AspectRatio
	{
		UI,
	}

	public delegate void MediaEncodeProgressEventHandler(object sender, MediaEncodeProgressEventArgs e);
}
