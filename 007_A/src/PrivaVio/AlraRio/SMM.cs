using System.Diagnostics; // debugger attributes

namespace PrivaVio.AlraRio
{
    /// <summary>Media description structur.</summary>
    public class SMM: IMM, FMM
    {
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.SMM class from
        /// search results.</summary>
        public SMM(ZKM props): base()
        {
            // SMM does not derive from PMM and fills its own fields. In this constructor the codec
            // name comes from DB, and CodecDescription is never assigned, so it stays null.
            Id = props.Z();
            FourCC = props.AB();
            CodecName = props.DB();
            // A subpicture stream carries no bitrate or length. Every constructor sets both to
            // zero, and none copies them from its source.
            Bitrate = 0;
            Length = 0.0;
            Language = props.VB();
            // This maps the stream kind to a subpicture type. Any value other than IPM.CB and
            // IPM.DB falls back to KPM.Z, the same result as IPM.CB.
            switch (props.I())
            {
                #region SubPicType
                case IPM.CB:
                    SubPicType = KPM.Z;
                    break;
                case IPM.DB:
                    SubPicType = KPM.AB;
                    break;
                default:
                    SubPicType = KPM.Z;
                    break;
                #endregion
            }
        }

        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.SMM class from
        /// an existing media descriptor.</summary>
        public SMM(LJM msm) : base()
        {
            // This constructor also leaves CodecDescription null.
            Id = msm.Z();
            FourCC = msm.AB();
            CodecName = msm.CB();
            Bitrate = 0;
            Length = 0.0;
            Language = msm.BB();
            SubPicType = msm.I();
        }
        /// <summary>Initializes a new instance of the PrivaVio.AlraRio.SMM class from
        /// an existing media descriptor.</summary>
        public SMM(IMM md): base()
        {
            // Only this copy constructor carries CodecDescription over. Bitrate and Length are
            // still forced to zero rather than copied from md.
            Id = md.Id;
            FourCC = md.FourCC;
            CodecName = md.CodecName;
            CodecDescription = md.CodecDescription;
            Bitrate = 0;
            Length = 0.0;
            Language = md.Language;
            SubPicType = md.SubPicType;
        }
        /// <summary>Gets the internal identifier of the media stream.</summary>
        public int Id {
            get { return id; }
            private set { id = value; }
        }
        /// <summary>Gets the FourCC code of the codec.</summary>
        public uint FourCC {
            get { return fourcc; }
            private set { fourcc = value; }
        }
        /// <summary>Gets the name of the codec.</summary>
        public string CodecName {
            get { return codecName; }
            private set { codecName = value; }
        }
        /// <summary>Gets the description of the codec.</summary>
        public string CodecDescription {
            get { return codecDescription; }
            private set { codecDescription = value; }
        }
        /// <summary>Gets the encoding bitrate.</summary>
        public int Bitrate {
            get { return bitrate; }
            private set { bitrate = value; }
        }
        /// <summary>Gets the media length in seconds.</summary>
        public double Length {
            get { return length; }
            private set { length = value; }
        }
        /// <summary>Gets the type (usage classification) of a subpicture.</summary>
        public KPM SubPicType {
            get { return spicType; }
            private set { spicType = value; }
        }
        /// <summary>Gets the natural language of the stream.</summary>
        public string Language {
            get { return language; }
            private set { language = value; }
        }

		/// <summary>
		/// The backing fields are hidden from the debugger, so only the public properties appear in
		/// watch windows.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int		id;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private uint		fourcc;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string	codecName;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string	codecDescription;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private int		bitrate = 0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private double	length = 0.0;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private KPM		spicType;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)] private string	language;
    }
}
