using System;
using System.Xml;
using System.Drawing.Imaging;

namespace ZALRELIN.Device
{
	public enum EPVideoResizeStyle
	{
		/// <summary>
		/// Undefine is -1, so a zero-initialised field reads as FullScreen rather than Undefine.
		/// </summary>
		Undefine = -1,
		FullScreen = 0,
		KeepScale,
		ResizeTo16_9,
		ResizeTo4_3,
		LetterBox,
		PanScan
	}

	public enum EPVideoInterpolationStyle
	{
		None = 0,
		Odd,
		Even,
		OddInterpolate,
		EvenInterpolate,
		Auto
	}

	public enum EPTVNorm
	{
		Component = 0,
		PAL,
		NTSC,
		SECAM,
		MAC,
		UnSpecified
	}

	public enum EPMPEGFormat
	{
		/// <summary>
		/// Undefine and MPEG1 share the value 0, so an unset format compares equal to MPEG1.
		/// </summary>
		Undefine = 0,
		MPEG1 = 0,				//MPEG1
		VCD = 1,		//VCD 352*240 NTSC/352*288 PAL
		/// <summary>
		/// The High variants use 101 and 104, outside the 0–14 run of the other values.
		/// </summary>
		VCD_HIGH = 101,	//VCD High 480*480 NTSC/480*576 PAL
		VCD_NSR = 2,	//VCD NSR High Res 480*480/480*576
		MPEG2 = 3,					//MPEG2
		SVCD = 4,						//SVCD 480*480 NTSC/480*576 PAL
		SVCD_HIGH = 104,	//SVCD High 480*480 NTSC/480*576 PAL
		DVD_NAV = 8,		//DVD 720*480 NTSC/720*576 PAL
		ATSC480i = 10,		//ATSC480i 720*480 NTSC/720*576 PAL
		ATSC480p = 11,   //ATSC480p 720*480 NTSC/720*576 PAL
		ATSC720p = 12,		//ATSC720p 1280*720 NTSC/1280*720 PAL
		ATSC1080i = 13,	//ATSC1080i 1920*1080 NTSC/1920*1080 PAL
		ATSC1080p = 14, 	//ATSC1080P 1920*1080 NTSC/1920*1080 PAL
		FIRST = EPMPEGFormat.MPEG1,
		/// <summary>
		/// LAST is ATSC1080i, so a loop from FIRST to LAST never reaches ATSC1080p, VCD_HIGH or
		/// SVCD_HIGH.
		/// </summary>
		LAST = EPMPEGFormat.ATSC1080i,
	}

  /// <summary>
  /// Settings objects are cloned through ICloneable, so each copy can be edited separately.
  /// </summary>
  public interface IEncodeParams : System.ICloneable
  {
		string FormatExt
		{get;set;}

		uint FileFourCC
		{get;set;}

		uint VideoEncoder
		{get;set;}

		int VideoWidth
		{get;set;}

		int VideoHeight
		{get;set;}

		double FrameRate
		{get;set;}

		int VideoBitrate
		{get;set;}

		EPVideoResizeStyle ResizeStyle
		{get;set;}

		EPVideoInterpolationStyle Interpolation
		{get;set;}

		EPTVNorm TVNorm
		{get;set;}

		EPMPEGFormat MPEGFormat
		{get;set;}

		bool VideoVBR
		{get;set;}

		bool KeepOriginalResolution
		{get;set;}

		uint AudioEncoder
		{get;set;}

		int AudioBitrate
		{get;set;}

		int SampleRate
		{get;set;}

		int Channel
		{get;set;}

		bool AudioVBR
		{get;set;}

		TimeSpan MaxDuration
		{get;set;}

		ImageFormat ImageFormat
		{get;set;}

		void SaveToXml(XmlElement node);
	}
}
