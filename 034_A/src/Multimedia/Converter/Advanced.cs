namespace Multimedia.Converter
{
	using System;
	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Represents a pair of sizes used by the conversion.
	/// </summary>
	[ComVisible(true)]
	public struct SizeRectangle
	{
		public double Width;

		public double Height;

		public SizeRectangle(double width, double height)
		{
			this.Width = width;
			this.Height = height;
		}
	}

	/// <summary>
	/// Represents the output options of the conversion.
	/// </summary>
	public class OutputOptions : IOutputOptions
	{
		private RemoteMediaConverter owner;

		private uint format;

		private Boolean useDefault;

		private Boolean videoEnabled;

		private Boolean audioEnabled;

		private VideoOptions video;

		private AudioOptions audio;

		private ContainerOptions container;

		public OutputOptions(RemoteMediaConverter owner)
		{
			this.owner = owner;
			this.video = new VideoOptions();
			this.audio = new AudioOptions();
			this.container = new ContainerOptions();
		}

		public uint Format
		{
			get
			{
				return this.format;
			}
			set
			{
				this.format = value;
			}
		}

		public Boolean UseDefault
		{
			get
			{
				return this.useDefault;
			}
			set
			{
				this.useDefault = value;
			}
		}

		/// <summary>
		/// Reports 0 until a conversion has created the native converter.
		/// </summary>
		public long EstimatedSize
		{
			get
			{
				if (this.owner != null)
				{
					MediaConverterCore core = this.owner.Core;

					if (core != null)
					{
						return core.Session.OutputSize;
					}
				}

				return 0L;
			}
		}

		public Boolean VideoEnabled
		{
			get
			{
				return this.videoEnabled;
			}
			set
			{
				this.videoEnabled = value;
			}
		}

		public Boolean AudioEnabled
		{
			get
			{
				return this.audioEnabled;
			}
			set
			{
				this.audioEnabled = value;
			}
		}

		public IVideoOptions Video
		{
			get
			{
				return this.video;
			}
		}

		public IAudioOptions Audio
		{
			get
			{
				return this.audio;
			}
		}

		public IContainerOptions Container
		{
			get
			{
				return this.container;
			}
		}
	}

	/// <summary>
	/// Represents a trimming operation set.
	/// </summary>
	public class TrimRange : ITrimRange
	{
		private RemoteMediaConverter owner;

		private TrimMode mode;

		private uint position;

		public TrimRange(RemoteMediaConverter owner)
		{
			this.owner = owner;
		}

		public TrimMode Mode
		{
			get
			{
				return this.mode;
			}
			set
			{
				this.mode = value;
			}
		}

		public uint Position
		{
			get
			{
				return this.position;
			}
			set
			{
				this.position = value;
			}
		}

		/// <summary>
		/// The stored mode and position are applied to the session before each read, so changes
		/// made since the last read take effect. Returns 0 before any conversion.
		/// </summary>
		public int Count
		{
			get
			{
				MediaConverterCore core = this.owner.Core;

				if (core != null)
				{
					core.Session.Select(this.mode, this.position);
					return core.Session.SegmentCount;
				}

				return 0;
			}
		}

		/// <summary>
		/// COM clients see this indexer as the Segment property.
		/// </summary>
		[IndexerName("Segment")]
		public String this[int index]
		{
			// Reapplies the selection first, so the index refers to the segments for the current
			// mode and position. Returns an empty string without a converter.
			get
			{
				MediaConverterCore core = this.owner.Core;

				if (core != null)
				{
					core.Session.Select(this.mode, this.position);
					return this.owner.Core.Session[index];
				}

				return String.Empty;
			}
		}
	}

	/// <summary>
	/// Represents a watermark editor.
	/// </summary>
	public class Watermark : IWatermark
	{
		private RemoteMediaConverter owner;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String subPicFileName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int opacity;

		private SubPictureStyle style = new SubPictureStyle();

		public Watermark(RemoteMediaConverter owner)
		{
			this.owner = owner;
		}

		public String SubPicFileName
		{
			get
			{
				return this.subPicFileName;
			}
			set
			{
				this.subPicFileName = value;
			}
		}

		public int Opacity
		{
			get
			{
				return this.opacity;
			}
			set
			{
				this.opacity = value;
			}
		}

		public ISubPictureStyle Style
		{
			get
			{
				return this.style;
			}
		}
	}

	/// <summary>
	/// Represents the style of a subpicture.
	/// </summary>
	public class SubPictureStyle : ISubPictureStyle
	{
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int useDefaultStyle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private String fontName;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int fontSize;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private uint style;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int color;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int shadow;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private ShadowParameter shadowParameter;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int halation;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int halationColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int useOutline;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int outlineWidth;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int outlineColor;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int angle;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int leftTopX;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int leftTopY;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private int toVideoPicDistance;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SubPictureDistanceMode distanceMode;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		private SubtitleStyle subtitleStyle;

		/// <summary>
		/// Gets and sets whether use default stype.
		/// </summary>
		public int bUseDefaultStype
		{
			get
			{
				return this.useDefaultStyle;
			}
			set
			{
				this.useDefaultStyle = value;
			}
		}

		/// <summary>
		/// Gets and sets the font name.
		/// </summary>
		public String szFontName
		{
			get
			{
				return this.fontName;
			}
			set
			{
				this.fontName = value;
			}
		}

		/// <summary>
		/// Gets and sets the font size.
		/// </summary>
		public int nFountSize
		{
			get
			{
				return this.fontSize;
			}
			set
			{
				this.fontSize = value;
			}
		}

		/// <summary>
		/// Gets and sets the style.
		/// </summary>
		public uint uStyle
		{
			get
			{
				return this.style;
			}
			set
			{
				this.style = value;
			}
		}

		/// <summary>
		/// Gets and sets the color.
		/// </summary>
		public int Color
		{
			get
			{
				return this.color;
			}
			set
			{
				this.color = value;
			}
		}

		/// <summary>
		/// Gets and sets whether shadow.
		/// </summary>
		public int bShadow
		{
			get
			{
				return this.shadow;
			}
			set
			{
				this.shadow = value;
			}
		}

		/// <summary>
		/// Gets and sets the shadow parameter.
		/// </summary>
		public ShadowParameter paramShadow
		{
			get
			{
				return this.shadowParameter;
			}
			set
			{
				this.shadowParameter = value;
			}
		}

		/// <summary>
		/// Gets and sets the distance of the shadow distortion in the subpicture frame.
		/// </summary>
		public int nHalation
		{
			get
			{
				return this.halation;
			}
			set
			{
				this.halation = value;
			}
		}

		/// <summary>
		/// Gets and sets the subpicture shadow color.
		/// </summary>
		public int crHalation
		{
			get
			{
				return this.halationColor;
			}
			set
			{
				this.halationColor = value;
			}
		}

		/// <summary>
		/// Gets and sets whether use border.
		/// </summary>
		public int bIsUseOutline
		{
			get
			{
				return this.useOutline;
			}
			set
			{
				this.useOutline = value;
			}
		}

		/// <summary>
		/// Gets and sets the border width.
		/// </summary>
		public int nOutLineWidth
		{
			get
			{
				return this.outlineWidth;
			}
			set
			{
				this.outlineWidth = value;
			}
		}

		/// <summary>
		/// Gets and sets the border color.
		/// </summary>
		public int crOutLineColor
		{
			get
			{
				return this.outlineColor;
			}
			set
			{
				this.outlineColor = value;
			}
		}

		/// <summary>
		/// Gets and sets the subpicture angle.
		/// </summary>
		public int nAngle
		{
			get
			{
				return this.angle;
			}
			set
			{
				this.angle = value;
			}
		}

		/// <summary>
		/// Gets and sets the X-coordinate of the upper left corner of the subpicture frame.
		/// </summary>
		public int nLeftTopX
		{
			get
			{
				return this.leftTopX;
			}
			set
			{
				this.leftTopX = value;
			}
		}

		/// <summary>
		/// Gets and sets the Y-coordinate of the subpicture frame upper left corner.
		/// </summary>
		public int nLeftTopY
		{
			get
			{
				return this.leftTopY;
			}
			set
			{
				this.leftTopY = value;
			}
		}

		/// <summary>
		/// Gets and sets the distance between subpicture frame and the video frame.
		/// </summary>
		public int nToVideoPicDis
		{
			get
			{
				return this.toVideoPicDistance;
			}
			set
			{
				this.toVideoPicDistance = value;
			}
		}

		/// <summary>
		/// Gets and sets the subtitle images on the distance mode.
		/// </summary>
		public SubPictureDistanceMode eSubpicDistanceMode
		{
			get
			{
				return this.distanceMode;
			}
			set
			{
				this.distanceMode = value;
			}
		}

		/// <summary>
		/// Gets and sets the subtitle style.
		/// </summary>
		public SubtitleStyle SubStyle
		{
			get
			{
				return this.subtitleStyle;
			}
			set
			{
				this.subtitleStyle = value;
			}
		}
	}
}
