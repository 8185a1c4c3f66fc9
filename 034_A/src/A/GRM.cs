/*
 * A plain settable bag of video encoding parameters exposed through IVideoEncodeParams. No
 * property checks its value or relates it to another one, so the numeric fields read 0 and the
 * enum fields hold their zero value until they are assigned.
 */
namespace A
{
	public class GRM : IVideoEncodeParams
	{
		public GRM()
		{
		}
		public uint FourCC
		{
			get
			{
				return this.fourCC;
			}
			set
			{
				this.fourCC = value;
			}
		}
		/// <summary>
		/// Width and Height are read as a pair by DRM.PrepareOutputs, which hands the resize filter
		/// a Size built from them; values of 0 are passed on unchanged.
		/// </summary>
		public int Width
		{
			get
			{
				return this.width;
			}
			set
			{
				this.width = value;
			}
		}
		public int Height
		{
			get
			{
				return this.height;
			}
			set
			{
				this.height = value;
			}
		}
		/// <summary>
		/// Read by the frame rate converter setup in DRM.PrepareOutputs, stored as a double without
		/// rounding.
		/// </summary>
		public double FrameRate
		{
			get
			{
				return this.frameRate;
			}
			set
			{
				this.frameRate = value;
			}
		}
		/// <summary>
		/// Bitrate, MaxBitrate and UseVBR are stored independently; nothing here keeps MaxBitrate
		/// at or above Bitrate.
		/// </summary>
		public int Bitrate
		{
			get
			{
				return this.bitrate;
			}
			set
			{
				this.bitrate = value;
			}
		}
		public int MaxBitrate
		{
			get
			{
				return this.maxBitrate;
			}
			set
			{
				this.maxBitrate = value;
			}
		}
		public bool UseVBR
		{
			get
			{
				return this.useVbr;
			}
			set
			{
				this.useVbr = value;
			}
		}
		/// <summary>
		/// Zoom and interpolation modes go straight to the resize filter alongside the target size.
		/// </summary>
		public VideoZoomMode ZoomMode
		{
			get
			{
				return this.zoomMode;
			}
			set
			{
				this.zoomMode = value;
			}
		}
		public VideoInterpolationMode InterpolationMode
		{
			get
			{
				return this.interpolationMode;
			}
			set
			{
				this.interpolationMode = value;
			}
		}
		public uint Compression
		{
			get
			{
				return this.compression;
			}
			set
			{
				this.compression = value;
			}
		}
		public int BitsDepth
		{
			get
			{
				return this.bitsDepth;
			}
			set
			{
				this.bitsDepth = value;
			}
		}
		public MPEGFormat MpegFormat
		{
			get
			{
				return this.mpegFormat;
			}
			set
			{
				this.mpegFormat = value;
			}
		}
		public TVNorm Norm
		{
			get
			{
				return this.norm;
			}
			set
			{
				this.norm = value;
			}
		}
		public AspectRatio Aspect
		{
			get
			{
				return this.aspect;
			}
			set
			{
				this.aspect = value;
			}
		}
		public bool FieldEnc
		{
			get
			{
				return this.fieldEnc;
			}
			set
			{
				this.fieldEnc = value;
			}
		}
		private uint fourCC;
		private int width;
		private int height;
		private double frameRate;
		private int bitrate;
		private int maxBitrate;
		private bool useVbr;
		private VideoZoomMode zoomMode;
		private VideoInterpolationMode interpolationMode;
		private uint compression;
		private int bitsDepth;
		private MPEGFormat mpegFormat;
		private TVNorm norm;
		private AspectRatio aspect;
		private bool fieldEnc;
	}
}
