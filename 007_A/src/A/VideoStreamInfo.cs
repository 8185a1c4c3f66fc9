/*
 * Adds video properties (frame size, frame rate and count, aspect ratio parts, compression, bit
 * depth and a PCN flag) to the common fields kept by StreamInfo. Values come once at construction,
 * either from a demuxer stream plus its VideoStreamFormat or copied from another MZM. The base
 * constructor fills the shared fields first. All setters are private, so the object does not
 * change after it is built.
 */
using System.Diagnostics;
using Helper.Interfaces;
using OSP.Media.Demux;

namespace A
{
    public class VideoStreamInfo : StreamInfo, MZM, LZM
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int width;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int height;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double frameRate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int totalFrames;

        /// <summary>
        /// Backing field of xratio; together with verticalRatio it keeps the aspect ratio as two
        /// integer parts and never as one reduced number.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int horizontalRatio;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int verticalRatio;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint compression;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int bitsDepth;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PCN capsFlag;

        public VideoStreamInfo(IDemuxedStream stream, VideoStreamFormat videoInfo)
            : base(stream)
        {
            this.Width = videoInfo.Width;
            this.Height = videoInfo.Height;
            this.FrameRate = videoInfo.FrameRate;
            this.TotalFrames = videoInfo.TotalFrames;
            // AspectX and AspectY are stored unchanged as xratio and yratio: AspectX 16 and
            // AspectY 9 give xratio 16 and yratio 9, and nothing is computed from Width and
            // Height.
            this.xratio = videoInfo.AspectX;
            this.yratio = videoInfo.AspectY;
            this.Compression = videoInfo.Compression;
            this.BitsDepth = videoInfo.BitsDepth;
            this.CapsFlag = videoInfo.CapsFlag;
        }

        public VideoStreamInfo(MZM source)
            : base(source)
        {
            this.Width = source.Width;
            this.Height = source.Height;
            this.FrameRate = source.FrameRate;
            this.TotalFrames = source.TotalFrames;
            this.xratio = source.xratio;
            this.yratio = source.yratio;
            this.Compression = source.Compression;
            this.BitsDepth = source.BitsDepth;
            this.CapsFlag = source.CapsFlag;
        }

        #region MZM Members

        public int Width
        {
            get { return this.width; }
            private set { this.width = value; }
        }

        public int Height
        {
            get { return this.height; }
            private set { this.height = value; }
        }

        /// <summary>
        /// FrameRate stays a double, so fractional rates are kept; TotalFrames is stored separately
        /// as given and is not derived from FrameRate and Length.
        /// </summary>
        public double FrameRate
        {
            get { return this.frameRate; }
            private set { this.frameRate = value; }
        }

        public int TotalFrames
        {
            get { return this.totalFrames; }
            private set { this.totalFrames = value;  }
        }

        public int xratio
        {
            get { return this.horizontalRatio; }
            private set { this.horizontalRatio = value; }
        }

        public int yratio
        {
            get { return this.verticalRatio; }
            private set { this.verticalRatio = value; }
        }

        /// <summary>
        /// Compression is kept as the raw unsigned value from the format, separate from the FourCC
        /// held in the base.
        /// </summary>
        public uint Compression
        {
            get { return this.compression; }
            private set { this.compression = value; }
        }

        public int BitsDepth
        {
            get { return this.bitsDepth; }
            private set { this.bitsDepth = value; }
        }

        public PCN CapsFlag
        {
            get { return this.capsFlag; }
            private set { this.capsFlag = value; }
        }
        #endregion MZM
    }
}
