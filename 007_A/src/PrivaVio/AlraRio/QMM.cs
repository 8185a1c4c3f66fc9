using System.Diagnostics; // debugger attributes

namespace PrivaVio.AlraRio
{
    /// <summary>Visual media description structure.</summary>
    public class QMM: PMM, GMM, FMM
    {
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.QMM class from
        /// search results.</summary>
        public QMM(ZKM props, OPM vcaps) : base(props)
        {
            // Values are copied one to one from the capability structure with no scaling or
            // validation. Zero or negative values are passed through exactly as reported.
            Width = vcaps.I;
            Height = vcaps.Z;
            FrameRate = vcaps.gk;
            TotalFrames = vcaps.AB;
            // xratio and yratio are stored through private setters like the other members. The
            // object is a snapshot, and nothing recomputes these values from Width and Height.
            xratio = vcaps.BB;
            yratio = vcaps.CB;
            Compression = vcaps.gl;
            BitsDepth = vcaps.DB;
            CapsFlag = vcaps.gm;
        }

        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.QMM class from
        /// an existing media description object.</summary>
        public QMM(GMM md): base((FMM)md)
        {
            // The cast makes the base call use the PMM(FMM) constructor, so the codec fields are
            // copied before the visual fields below.
            Width = md.Width;
            Height = md.Height;
            FrameRate = md.FrameRate;
            TotalFrames = md.TotalFrames;
            xratio = md.xratio;
            yratio = md.yratio;
            Compression = md.Compression;
            BitsDepth = md.BitsDepth;
            CapsFlag = md.CapsFlag;
        }

        /// <summary>Gets the visual width.</summary>
        public int Width {
            // All setters are private, so the values are fixed once a constructor has run. A QMM
            // never follows later changes to the stream.
            get { return width; }
            private set { width = value; }
        }
        /// <summary>Gets the visual height.</summary>
        public int Height {
            get { return height; }
            private set { height = value; }
        }
		/// <summary>Gets the framerate of the video stream.</summary>
        public double FrameRate{
            get { return framerate; }
            private set { framerate = value; }
        }
        /// <summary>Gets the total number of frames in the video stream.</summary>
        public int TotalFrames {
            get { return totalframes; }
            private set { totalframes = value; }
        }
        /// <summary>Gets the horizontal detail rendering factor for the video frame.</summary>
        public int xratio{
            get { return xratio_; }
            private set { xratio_ = value; }
        }
        /// <summary>Gets the vertical detail rendering factor for the video frame.</summary>
        public int yratio {
            get { return yratio_; }
            private set { yratio_ = value; }
        }
        /// <summary>Gets the FourCC compression type of the video stream.</summary>
        public uint Compression {
            get { return compression; }
            private set { compression = value; }
        }
        /// <summary>Gets the number of bits in a pixel of the stream in the internal video format.</summary>
        public int BitsDepth {
            get { return bitsdepth; }
            private set { bitsdepth = value; }
        }
        /// <summary>Gets a mask of flags with additional capabilities:</summary>
        public HPM CapsFlag {
            get { return capsflag; }
            private set { capsflag = value; }
        }

		/// <summary>
		/// The backing fields are hidden from the debugger, so only the public properties appear in
		/// watch windows.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       width;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       height;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double    framerate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       totalframes;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       xratio_;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       yratio_;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private uint      compression;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       bitsdepth;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private HPM       capsflag;
    }
}
