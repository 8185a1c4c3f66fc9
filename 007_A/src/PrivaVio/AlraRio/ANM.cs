/*
 * Wraps a COM sample-grabber object and connects it to a TLM source on demand. The constructor
 * creates the grabber. Configure hands the source's HB object to the grabber the first time a
 * sample is requested through HB. Changing SourceParser after that repeats the hand-off. The size,
 * format and synchronization properties pass straight through to the grabber, and GB releases it.
 */
using System.Drawing;
using System.Runtime.InteropServices;

namespace PrivaVio.AlraRio
{
    /// <summary>Represents a wrapper around the sample grabber.</summary>
    public class ANM: VHM, TLM
    {
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.ANM class.</summary>
        public ANM(TLM sourceParser) {
            this.sourceParser = sourceParser;
            object objEngine;
            // Any nonzero result from CJM.I is thrown as a DJM carrying that code, so a
            // constructed instance always holds a grabber.
            int hr = CJM.I(VJM.OB, null, 0, VJM.KD, out objEngine);
            if (hr != 0) throw new DJM("CoCreateInstance:ISampleGrabber", hr);
            grabber = (KKM)objEngine;
        }

        /// <summary>
        /// Runs the hand-off at most once while isConfigured stays true. If the grabber does not
        /// cast to DLM, the flag stays false, so every HB call tries again and returns null.
        /// </summary>
        protected bool Configure() {
            if (!isConfigured && (grabber != null)) {
                ALM iu = null;
                if (sourceParser != null) {
                    iu = sourceParser.HB;
                }
                DLM gi = grabber as DLM;
                if (gi != null) {
                    int b = gi.I(iu);
                    isConfigured = true;
                }
                // The ALM taken from the source is released whether or not the grabber accepted
                // it.
                if (iu != null) {
                    int iur = Marshal.ReleaseComObject(iu);
                }
            }
            return isConfigured;
        }

        protected override void GB(bool disposing)
        {
            if (disposing)
            {
                if (grabber != null) {
                    object o = grabber;
                    // The field is cleared before release, so later Configure and HB calls return
                    // false and null.
                    grabber = null;
                    int a = Marshal.FinalReleaseComObject(o);
                }
            }

            base.GB(disposing);
        }

		private TLM			sourceParser;
		private KKM			grabber;
		private bool			isConfigured;

        /// <summary>Gets or sets media parsing and audio/video renderer filters.</summary>
        public TLM SourceParser {
            get { return sourceParser; }
            set  {
                // Assigning the same instance does nothing. A new source on an unconfigured
                // grabber waits until the next HB call.
                if (!object.ReferenceEquals(value, sourceParser)) {
                    sourceParser = value;
                    if (isConfigured) {
                        isConfigured = false; bool forceConfigure = this.Configure();
                    }
                }
            }
        }

        /// <summary>Gets a pointer to the current sample.</summary>
        public ALM HB {
            get {
                if (this.Configure()) {
                    ALM pixels = null;
                    ELM ce = grabber as ELM;
                    if (ce != null) {
                        pixels = ce.I();
                    }
                    return pixels;
                }
                return null;
            }
        }

        /// <summary>Gets or sets the size of the output image.</summary>
        public Size OutputSize {
            get {
                int width, height;
                grabber.Z(out width, out height);
                return new Size(width, height);
            }
            set {
                grabber.I(value.Width, value.Height);
            }
        }

        /// <summary>Gets or sets the pixel format of the sample grabber output.</summary>
        public PNM OutputFormat {
            get {
                return grabber.BB();
            }
            set {
                grabber.AB(value);
            }
        }

        /// <summary>Determine what threading synch model is used by the grabber.</summary>
        public ONM SynchronizationModel {
            get {
                return grabber.DB();
            }
            set {
                grabber.CB(value);
            }
        }
    }
}
