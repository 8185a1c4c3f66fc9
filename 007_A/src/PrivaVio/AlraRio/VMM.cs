using System;

namespace PrivaVio.AlraRio
{
    /// <summary>Represents a multimedia stream.</summary>
    public class VMM: VHM
    {
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.VMM class.</summary>
        internal VMM(UMM moPlayer, NIM mediaSource)
        {
            // The stream takes ownership of mediaSource, and GB releases it with
            // FinalReleaseComObject.
            this.parentPlayer = moPlayer;
            this.source = mediaSource;
        }

        protected override void GB(bool disposing)
        {
            // The source is released whether disposing or finalizing. After that, UserSource,
            // InternalSource and MediaType throw NullReferenceException because source is null.
            if (source != null) {
                int a = System.Runtime.InteropServices.Marshal.FinalReleaseComObject(source);
                source = null;
            }

            base.GB(disposing);
        }

        /// <summary>Gets the parent player that owns the stream.</summary>
        public UMM Player {
            get {
                return this.parentPlayer;
            }
        }

        /// <summary>Gets a pointer to the user-defined source object.</summary>
        public IntPtr UserSource {
            get {
                return this.source.AB();
            }
        }

        /// <summary>Gets a pointer to the internal source object.</summary>
        public IntPtr InternalSource {
            get {
                return this.source.I();
            }
        }

        /// <summary>Gets values which indicate the media type of the source.</summary>
        public IQM MediaType {
            get {
                return this.source.Z();
            }
        }

        /// <summary>Gets or sets a value indicating whether the stream is currently active.</summary>
        public bool IsActive {
            get {
                return this.isActive;
            }
            set {
                // IsActive is only a flag. Setting it informs neither the source nor the player.
                this.isActive = value;
            }
        }

		private UMM			parentPlayer;
		private NIM			source;
		private bool			isActive;
    }
}
