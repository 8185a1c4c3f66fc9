using System.Diagnostics;

namespace PrivaVio.AlraRio
{
    /// <summary>Generic codec media descriptor.</summary>
    public class PMM: FMM
    {
        /// <summary>Initializes a new instance of PrivaVio.AlraRio.PMM from given
        /// name/value pairs.</summary>
        public PMM(ZKM props)
        {
            // The six values are read from the property bag in this order and stored as returned,
            // with no range or null checks.
            Id = props.Z();
            FourCC = props.AB();
            CodecName = props.CB();
            CodecDescription = props.DB();
            Bitrate = props.FB();
            Length = props.EB();
        }

        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.PMM class from
        /// an existing media descriptor.</summary>
        public PMM(FMM mmDescr)
        {
            // Every value is copied from the given descriptor, so the new object holds the same
            // values whatever FMM implementation it came from. Strings are shared references,
            // which cannot change because strings are immutable.
            Id = mmDescr.Id;
            FourCC = mmDescr.FourCC;
            CodecName = mmDescr.CodecName;
            CodecDescription = mmDescr.CodecDescription;
            Bitrate = mmDescr.Bitrate;
            Length = mmDescr.Length;
        }

        /// <summary>Gets the internal identifier of the media stream.</summary>
        public int Id {
            // The setters are protected so that derived descriptors such as QMM and RMM can fill
            // them. Outside code can only read these values.
            get { return id; }
            protected set { id = value; }
        }
        /// <summary>Gets the FourCC code of the codec.</summary>
        public uint FourCC {
            get { return fourcc; }
            protected set { fourcc = value; }
        }
        /// <summary>Gets the name of the codec.</summary>
        public string CodecName {
            get { return codecName; }
            protected set { codecName = value; }
        }
        /// <summary>Gets the description of the codec.</summary>
        public string CodecDescription {
            get { return codecDescription;}
            protected set { codecDescription = value; }
        }
        /// <summary>Gets the encoding bitrate.</summary>
        public int Bitrate {
            get { return bitrate; }
            protected set { bitrate = value; }
        }
        /// <summary>Gets the media length in seconds.</summary>
        public double Length {
            get { return length; }
            protected set { length = value; }
        }

		/// <summary>
		/// The backing fields are hidden from the debugger, so only the public properties appear in
		/// watch windows.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int			id;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private uint			fourcc;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string		codecName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string		codecDescription;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int			bitrate;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double		length;
    }
}
