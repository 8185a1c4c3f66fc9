/*
 * Video and audio encoding parameters that can be cloned and written into an XmlElement through
 * Save.
 */
using A;
using System;
using System.Xml;

namespace MobileDevice
{
	/// <summary>
	/// 视频转换参数接口
	/// </summary>
	public interface IVideoConversionSettings : ICloneable
	{
		string FormatExt { get; set; }

		/// <summary>
		/// A FourCC packs four 8-bit characters into one 32-bit value, which is why this property
		/// is a uint.
		/// </summary>
		uint FileFourCC { get; set; }

		uint VideoEncoder { get; set; }

		int VideoWidth { get; set; }

		int VideoHeight { get; set; }

		double FrameRate { get; set; }

		int VideoBitrate { get; set; }

		VideoResizeStyle ResizeStyle { get; set; }

		VideoInterpolation Interpolation { get; set; }

		TVNormStandard TVNorm { get; set; }

		MpegFormat MPEGFormat { get; set; }

		bool VideoVBR { get; set; }

		bool TwoPass { get; set; }

		uint AudioEncoder { get; set; }

		int AudioBitrate { get; set; }

		int SampleRate { get; set; }

		int Channel { get; set; }

		bool AudioVBR { get; set; }

		void Save(XmlElement element);
	}
}
