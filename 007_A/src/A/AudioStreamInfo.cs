/*
 * Holds the audio-specific properties of one demuxed stream on top of the common fields kept by
 * StreamInfo. Values are set once at construction, either from a demuxer stream plus the
 * AudioStreamFormat read for it, or by copying another NZM. The base constructor runs first and
 * fills the shared fields before the audio ones are copied. All setters are private, so an
 * instance does not change after it is built.
 */
using System.Diagnostics;
using Helper.Interfaces;
using OSP.Media.Demux;

namespace A
{
    public class AudioStreamInfo : StreamInfo, NZM, LZM
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int sampleRate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int channels;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int bitsPerSample;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int bytesPerSecond;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private PCN capsFlag;

        /// <summary>
        /// The stream supplies the common fields through the base constructor, and audioInfo
        /// supplies only the five audio fields, which are copied unchanged.
        /// </summary>
        public AudioStreamInfo(IDemuxedStream stream, AudioStreamFormat audioInfo)
            : base(stream)
        {
            this.SampleRate = audioInfo.SampleRate;
            this.Channels = audioInfo.Channels;
            this.BitSperSample = audioInfo.BitsPerSample;
            this.ByteSperSecond = audioInfo.BytesPerSecond;
            this.CapsFlag = audioInfo.CapsFlag;
        }

        /// <summary>
        /// Copy constructor: every field is read through source's public properties rather than
        /// from a demuxer.
        /// </summary>
        public AudioStreamInfo(NZM source)
            : base(source)
        {
            this.SampleRate = source.SampleRate;
            this.Channels = source.Channels;
            this.BitSperSample = source.BitSperSample;
            this.ByteSperSecond = source.ByteSperSecond;
            this.CapsFlag = source.CapsFlag;
        }

        #region NZM Members

        public int SampleRate
        {
            get { return this.sampleRate; }
            private set { this.sampleRate = value; }
        }

        public int Channels
        {
            get { return this.channels; }
            private set { this.channels = value; }
        }

        public int BitSperSample
        {
            get { return this.bitsPerSample; }
            private set { this.bitsPerSample = value; }
        }

        public int ByteSperSecond
        {
            get { return this.bytesPerSecond; }
            private set { this.bytesPerSecond = value; }
        }

        public PCN CapsFlag
        {
            get { return this.capsFlag; }
            private set { this.capsFlag = value; }
        }
        #endregion
    }
}
