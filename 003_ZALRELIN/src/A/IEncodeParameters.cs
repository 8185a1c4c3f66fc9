using System;
using System.Drawing.Imaging;
using System.Xml;

namespace A
{
	/// <summary>
	/// Media conversion settings. They can be cloned and loaded from an XML element through Z.
	/// </summary>
	public interface IEncodeParameters : ICloneable
	{
		string FormatExt
		{
			get;
			set;
		}

		uint FileFourCC
		{
			get;
			set;
		}

		uint VideoEncoder
		{
			get;
			set;
		}

		int VideoWidth
		{
			get;
			set;
		}

		int VideoHeight
		{
			get;
			set;
		}

		/// <summary>
		/// The frame rate is a double, so fractional rates can be stored as they are.
		/// </summary>
		double FrameRate
		{
			get;
			set;
		}

		int VideoBitrate
		{
			get;
			set;
		}

		/// <summary>
		/// VideoResizeStyle uses -1 as its first member, so zero is not the lowest valid style.
		/// </summary>
		VideoResizeStyle ResizeStyle
		{
			get;
			set;
		}

		VideoInterpolation Interpolation
		{
			get;
			set;
		}

		TVNormStandard TVNorm
		{
			get;
			set;
		}

		/// <summary>
		/// Several MpegFormat members share values, so a stored format may compare equal to more than one
		/// name.
		/// </summary>
		MpegFormat MPEGFormat
		{
			get;
			set;
		}

		bool VideoVBR
		{
			get;
			set;
		}

		bool KeepOriginalResolution
		{
			get;
			set;
		}

		uint AudioEncoder
		{
			get;
			set;
		}

		int AudioBitrate
		{
			get;
			set;
		}

		int SampleRate
		{
			get;
			set;
		}

		int Channel
		{
			get;
			set;
		}

		bool AudioVBR
		{
			get;
			set;
		}

		TimeSpan MaxDuration
		{
			get;
			set;
		}

		ImageFormat ImageFormat
		{
			get;
			set;
		}

		/// <summary>
		/// Fills these settings from the given XML element.
		/// </summary>
		void SaveToXml(XmlElement I);
	}
}
