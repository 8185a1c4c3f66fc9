/*
 * Holds one set of encoding settings as plain properties and moves it to and from XML attributes.
 * The static builders fill in defaults per target media type. They take the file extension and
 * video quality from MRU.Singleton.CurrentConfiguration and derive the video bitrate from the
 * frame size. SaveToXml writes one attribute per setting, and Load reads them back through the
 * private constructor, with container and encoder codes passed through FourCCConverter in both
 * directions. KeepOriginalResolution and Clone work only on the current values.
 */
using System;
using System.Xml;
using System.Drawing;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Drawing.Imaging;
using System.Diagnostics.CodeAnalysis;

using ZALRELIN.Device;
using ResizeModes = ZALRELIN.Device.EPVideoResizeStyle;
using InterpolationModes = ZALRELIN.Device.EPVideoInterpolationStyle;
using TVNorms = ZALRELIN.Device.EPTVNorm;
using MpegFormats = ZALRELIN.Device.EPMPEGFormat;
using Model = ZALRELIN.Device.MobilePlatformID;

namespace ZALRELIN.Conversion
{
    /// <summary>
    /// Encoding settings of media data.
    /// </summary>
    public sealed class EPEncodeParams : IEncodeParams
    {
        #region Field Declaration

        /// <summary>
        /// Container code in numeric form; XML stores the string form produced by FourCCConverter.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint fileFourCC;
        /// <summary>
        /// File extension written to the formatExt attribute.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string formatExt;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int sampleRate;
        /// <summary>
        /// Stored in XML as the enum's integer value, like the other enum fields.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ResizeModes resizeMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private InterpolationModes interpolationMode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int videoWidth;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int videoHeight;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int audioBitrate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int channel;
        /// <summary>
        /// Frames per second; the video builder sets 24.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double frameRate;
        /// <summary>
        /// Bits per second; Build shows how the default is derived from the frame size.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int videoBitrate;
        /// <summary>
        /// Encoder codes in FourCC numeric form; a video encoder of 0 makes KeepOriginalResolution
        /// false.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint audioEncoder;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint videoEncoder;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TVNorms tvNorm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private MpegFormats mpegFormat;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool variableVideoBitrate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool variableAudioBitrate;
        /// <summary>
        /// Read back with TryParse, so an absent or unreadable value leaves the default zero span.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private TimeSpan maxDuration;
        /// <summary>
        /// Set by CreateDefaultImageProfile; it has no XML attribute, so Load does not restore it.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ImageFormat imageFormat;

        #region Path of Configuration File

        /// <summary>
        /// Saved under the configFile attribute; the three path fields are written and read as-is.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public string ConfigDir;
        /// <summary>
        /// Saved under the iPodDir attribute.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public string TempDir;
        /// <summary>
        /// Saved under the format attribute.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
        public string ModelDir;

        #endregion

        #endregion


        #region Public Properties

        public uint FileFourCC
        {
            get { return fileFourCC; }
            set { fileFourCC = value; }
        }

        public string FormatExt
        {
            get { return formatExt; }
            set { formatExt = value; }
        }

        public int SampleRate
        {
            get { return sampleRate; }
            set { sampleRate = value; }
        }

        public ResizeModes ResizeStyle
        {
            get { return resizeMode; }
            set { resizeMode = value; }
        }

        public InterpolationModes Interpolation
        {
            get { return interpolationMode; }
            set { interpolationMode = value; }
        }

        public int VideoWidth
        {
            get { return videoWidth; }
            set { videoWidth = value; }
        }

        public int VideoHeight
        {
            get { return videoHeight; }
            set { videoHeight = value; }
        }

        public int AudioBitrate
        {
            get { return audioBitrate; }
            set { audioBitrate = value; }
        }

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        public double FrameRate
        {
            get { return frameRate; }
            set { frameRate = value; }
        }

        public int VideoBitrate
        {
            get { return videoBitrate; }
            set { videoBitrate = value; }
        }

        public uint AudioEncoder
        {
            get { return audioEncoder; }
            set { audioEncoder = value; }
        }

        public uint VideoEncoder
        {
            get { return videoEncoder; }
            set { videoEncoder = value; }
        }

        public TVNorms TVNorm
        {
            get { return tvNorm; }
            set { tvNorm = value; }
        }

        public MpegFormats MPEGFormat
        {
            get { return mpegFormat; }
            set { mpegFormat = value; }
        }

        public bool VideoVBR
        {
            get { return variableVideoBitrate; }
            set { variableVideoBitrate = value; }
        }

        public bool AudioVBR
        {
            get { return variableAudioBitrate; }
            set { variableAudioBitrate = value; }
        }

        public TimeSpan MaxDuration
        {
            get { return maxDuration; }
            set { maxDuration = value; }
        }

        public ImageFormat ImageFormat
        {
            get { return imageFormat; }
            set { imageFormat = value; }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EPEncodeParams"/> class.
        /// </summary>
        public EPEncodeParams()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EPEncodeParams"/> class.
        /// </summary>
        /// <param name="element">The element holding the saved settings.</param>
        private EPEncodeParams(XmlElement element)
        {
            // Expects the attributes written by SaveToXml. GetAttribute yields an empty string for
            // a missing attribute, which the Parse calls reject by throwing, so maxDuration is the
            // only optional value.
            this.fileFourCC = FourCCConverter.FromString(element.GetAttribute("fileFourCC"));
            this.sampleRate = Int32.Parse(element.GetAttribute("sampleRate"));

            // Integers are cast to the enum types without range checks, so unknown values pass
            // through unchanged.
            this.resizeMode = (ResizeModes)Int32.Parse(element.GetAttribute("resizeMode"));
            this.interpolationMode = (InterpolationModes)Int32.Parse(element.GetAttribute("interpolationMode"));
            this.videoWidth = Int32.Parse(element.GetAttribute("videoWidth"));
            this.videoHeight = Int32.Parse(element.GetAttribute("videoHeight"));
            this.audioBitrate = Int32.Parse(element.GetAttribute("audioBitrate"));
            this.channel = Int32.Parse(element.GetAttribute("channel"));
            // Parsed with the current culture, the same culture FrameRate.ToString uses in
            // SaveToXml.
            this.frameRate = Double.Parse(element.GetAttribute("frameRate"));
            this.videoBitrate = Int32.Parse(element.GetAttribute("videoBitrate"));

            this.audioEncoder = FourCCConverter.FromString(element.GetAttribute("audioEncoder"));
            this.videoEncoder = FourCCConverter.FromString(element.GetAttribute("videoEncoder"));

            this.tvNorm = (TVNorms)Int32.Parse(element.GetAttribute("tvNorm"));
            this.mpegFormat = (MpegFormats)Int32.Parse(element.GetAttribute("mpegFormat"));
            // Boolean.Parse accepts the True and False text that bool.ToString writes.
            this.variableVideoBitrate = Boolean.Parse(element.GetAttribute("variableVideoBitrate"));
            this.variableAudioBitrate = Boolean.Parse(element.GetAttribute("variableAudioBitrate"));

            this.formatExt = element.GetAttribute("formatExt");
            // The attribute names differ from the field names: configFile, iPodDir and format.
            this.ConfigDir = element.GetAttribute("configFile");
            this.TempDir = element.GetAttribute("iPodDir");
            this.ModelDir = element.GetAttribute("format");
            TimeSpan maxDuration;
            string value = element.GetAttribute("maxDuration");
            if (TimeSpan.TryParse(value, out maxDuration))
            {
                this.maxDuration = maxDuration;
            }
        }

        #region Creating Instance

        /// <summary>
        /// Creates the default profile for the given media type.
        /// </summary>
        public static EPEncodeParams Build(Size thumbnailSize, MediaType targetMediaType, Model model)
        {
            // Only the exact values Video, Audio and Image have cases; combined flags such as
            // Audio | Video fall to default and get an empty profile.
            switch (targetMediaType)
            {
                case MediaType.Video:
                    {
                        string selectedExtension = MRU.Singleton.CurrentConfiguration.ExtensionOfVideoFile;
                        double ratio = 1.0;
                        // Best scales the bitrate by 1.5 and Worst by 0.5; any other quality keeps
                        // 1.0.
                        switch (MRU.Singleton.CurrentConfiguration.VideoQuality)
                        {
                            case ZALRELIN.Configuration.VideoQuality.Best: { ratio = 1.5; break; }
                            case ZALRELIN.Configuration.VideoQuality.Worst: { ratio = 0.5; break; }
                            default: break;
                        }
                        if (thumbnailSize.IsEmpty)
                        {
                            // An empty size falls back to 240 by 320.
                            thumbnailSize = new Size(240, 320);
                        }
                        // Area times 1.5, times 24, times ratio, divided by 12, with a floor of
                        // 90000. For example, 240x320 at ratio 1.0 gives 76800*1.5*24/12 = 230400,
                        // Worst gives 115200, and 100x100 gives 30000, which is raised to 90000.
                        int videoBitrate = (int)Math.Max(90000, thumbnailSize.Height * thumbnailSize.Width * 1.5 * 24 * ratio / 12);

                        // Width always takes the larger side and height the smaller, so 240x320
                        // becomes 320 wide by 240 high; a square size gives both sides equal.
                        return new EPEncodeParams()
                        {
                            FileFourCC = FourCCConverter.FromString("fcc://4cc/mp4f"),
                            VideoEncoder = FourCCConverter.FromString("fcc://4cc/mp4v"),
                            VideoBitrate = videoBitrate,
                            ResizeStyle = ResizeModes.LetterBox,
                            FrameRate = 24d,
                            VideoWidth = thumbnailSize.Width > thumbnailSize.Height ? thumbnailSize.Width : thumbnailSize.Height,
                            VideoHeight = thumbnailSize.Width <= thumbnailSize.Height ? thumbnailSize.Width : thumbnailSize.Height,
                            AudioEncoder = FourCCConverter.FromString("fcc://4cc/mp4'"),
                            SampleRate = 44100,
                            Channel = 2,
                            AudioBitrate = 128 * 1000,
                            FormatExt = selectedExtension
                        };
                    }
                case MediaType.Audio:
                    {
                        // The model argument is passed on to the audio and image builders.
                        return BuildAudioEncodeParams(model);
                    }
                case MediaType.Image:
                    {
                        return CreateDefaultImageProfile(model);
                    }
                default:
                    {
                        // Every field is left at its default value, with no extension set.
                        return new EPEncodeParams();
                    }
            }
        }

        /// <summary>
        /// Creates the default audio profile.
        /// </summary>
        public static EPEncodeParams BuildAudioEncodeParams(Model model)
        {
            // Builds a 44.1 kHz stereo profile at 128000 bits per second, with the same FourCC
            // string for container and encoder and the audio extension from configuration.
            EPEncodeParams defaultAudioProfile = new EPEncodeParams();

            string selectedExtension = MRU.Singleton.CurrentConfiguration.ExtensionOfAudioFile;
            defaultAudioProfile.FileFourCC = FourCCConverter.FromString("fcc://4cc/adaa");
            defaultAudioProfile.SampleRate = 44100;
            defaultAudioProfile.Channel = 2;
            defaultAudioProfile.AudioBitrate = 128 * 1000;
            defaultAudioProfile.AudioEncoder = FourCCConverter.FromString("fcc://4cc/adaa");
            defaultAudioProfile.FormatExt = selectedExtension;
            return defaultAudioProfile;
        }


        /// <summary>
        /// Creates the default image profile.
        /// </summary>
        public static EPEncodeParams CreateDefaultImageProfile(Model model)
        {
            // Image profiles set only the extension and ImageFormat; every audio and video field
            // stays at its default.
            EPEncodeParams defaultImageProfile = new EPEncodeParams();
            defaultImageProfile.FormatExt = ".jpg";
            defaultImageProfile.ImageFormat = ImageFormat.Jpeg;
            return defaultImageProfile;
        }

        #endregion

        /// <summary>
        /// Loads a profile from the given element.
        /// </summary>
        public static EPEncodeParams Load(XmlElement element)
        {
            // All parsing happens in the private constructor, so a parse failure throws from here
            // and no instance is returned.
            EPEncodeParams newInst = new EPEncodeParams(element);
            return newInst;
        }

        /// <summary>
        /// Saves the profile into the given element.
        /// </summary>
        public void SaveToXml(XmlElement element)
        {
            // Each setting becomes one attribute, with names matching the private constructor;
            // enums are written as integers and booleans as True or False.
            element.SetAttribute("fileFourCC", FourCCConverter.ToString(this.FileFourCC));
            element.SetAttribute("sampleRate", this.SampleRate.ToString());
            element.SetAttribute("resizeMode", ((int)this.ResizeStyle).ToString());
            element.SetAttribute("interpolationMode", ((int)this.Interpolation).ToString());
            element.SetAttribute("videoWidth", this.VideoWidth.ToString());
            element.SetAttribute("videoHeight", this.VideoHeight.ToString());
            element.SetAttribute("audioBitrate", this.AudioBitrate.ToString());
            element.SetAttribute("channel", this.Channel.ToString());
            element.SetAttribute("frameRate", this.FrameRate.ToString());
            element.SetAttribute("videoBitrate", this.VideoBitrate.ToString());
            element.SetAttribute("audioEncoder", FourCCConverter.ToString(this.AudioEncoder));
            element.SetAttribute("videoEncoder", FourCCConverter.ToString(this.VideoEncoder));
            element.SetAttribute("tvNorm", ((int)this.TVNorm).ToString());
            element.SetAttribute("mpegFormat", ((int)this.MPEGFormat).ToString());
            element.SetAttribute("variableVideoBitrate", this.VideoVBR.ToString());
            element.SetAttribute("variableAudioBitrate", this.AudioVBR.ToString());
            element.SetAttribute("formatExt", this.FormatExt);

            #region Configuration File Path
            element.SetAttribute("configFile", this.ConfigDir);
            element.SetAttribute("iPodDir", this.TempDir);
            element.SetAttribute("format", this.ModelDir);
            #endregion

            // TimeSpan.ToString gives the constant format that TimeSpan.TryParse in the
            // constructor reads back.
            element.SetAttribute("maxDuration", this.MaxDuration.ToString());
        }

        /// <summary>
        /// Gets or Sets whether the video has been set to automatic or not.
        /// </summary>
        public bool KeepOriginalResolution
        {
            // True only when a video encoder is set and at least one dimension is 0. For example,
            // width 0 and height 240 with an encoder counts, while an encoder of 0 never does.
            get { return this.VideoEncoder != 0 && (this.VideoWidth == 0 || this.VideoHeight == 0); }
            set
            {
                // Setting false changes nothing; only true clears both dimensions.
                if (value)
                {
                    this.VideoWidth = 0;
                    this.VideoHeight = 0;
                }
            }
        }


        #region ICloneable 成员

        /// <summary>
        /// Clone is a shallow copy instead of deep copy.
        /// </summary>
        public object Clone()
        {
            // Value fields are copied, while copies share the same string references and the same
            // ImageFormat instance.
            return this.MemberwiseClone();
        }

        #endregion
    }
}
