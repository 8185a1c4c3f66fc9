using System.Diagnostics; // debugger attributes

namespace PrivaVio.AlraRio
{
    /// <summary>Audio media description structure.</summary>
    public class RMM: PMM, HMM, FMM
    {
        /// <summary>Initializes a new instance of PrivaVio.AlraRio.RMM from given
        /// name/value pairs.</summary>
        public RMM(ZKM props, MPM acaps) : base(props)
        {
            // Values are copied one to one from the audio capability structure with no checks.
            SampleRate = acaps.I;
            Channels = acaps.Z;
            BitSperSample = acaps.AB;
            // This value is stored as reported and is not computed from the other fields. For
            // uncompressed audio it would be 44100 Hz × 2 channels × 16 bits / 8 = 176400 bytes
            // per second, but nothing here enforces that.
            ByteSperSecond = acaps.BB;
            CapsFlag = acaps.gg;
        }
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.RMM class from
        /// an existing media descriptor.</summary>
        public RMM(HMM md) : base((FMM)md)
        {
            // The base call goes through the PMM(FMM) constructor, so the codec fields are already
            // set when the audio fields are copied.
            SampleRate = md.SampleRate;
            Channels = md.Channels;
            BitSperSample = md.BitSperSample;
            ByteSperSecond = md.ByteSperSecond;
            CapsFlag = md.CapsFlag;
        }
        /// <summary>Gets the audio sample rate.</summary>
        public int SampleRate {
            // All setters are private, so an RMM is a fixed snapshot taken at construction.
            get { return sampleRate; }
            private set { sampleRate = value; }
        }
        /// <summary>Gets the number of audio channels.</summary>
        public int Channels {
            get { return channels; }
            private set { channels = value; }
        }
        /// <summary>Gets the number of bits in one audio sample.</summary>
        public int BitSperSample {
            get { return bitsPerSample; }
            private set { bitsPerSample = value; }
        }
        /// <summary>Gets the internal bitrate (bytes per second).</summary>
        public int ByteSperSecond {
            get { return bytesPerSecond; }
            private set { bytesPerSecond = value; }
        }
        /// <summary>Gets a mask of flags with additional capabilities:</summary>
        public HPM CapsFlag {
            get { return caps; }
            private set { caps = value; }
        }

		/// <summary>
		/// The backing fields are hidden from the debugger, so only the public properties appear in
		/// watch windows.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       sampleRate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       channels;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       bitsPerSample;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int       bytesPerSecond;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private HPM       caps;
    }
}
