/*
 * Holds the options for one conversion: encode parameters, output folder, post-conversion actions,
 * merging, a clip window and fades. Constructors build an instance from defaults, from encode
 * parameters with a maximum duration, as a copy of another settings object, or from an XML
 * element. SaveToXml writes the element back out. SaveToXml writes no clip attributes and the XML
 * constructor treats them as optional, so clip values come back as 0 after a save and reload.
 */
using System;
using System.Globalization;
using System.Xml;
using A;
using ZALRELIN.Device;


namespace ZALRELIN.Conversion
{
    public class ConvertSettings : IConvertSettings
    {
        /// <summary>
        /// DebuggerBrowsableState.Never hides each field from debugger variable windows, so values
        /// show only through the properties.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private IEncodeParams encodeParams;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string outputLocation;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool openFolderOnComplete;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool deleteOriginalFile;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool addToITunes;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool merge;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string mergedFilename;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double clipStartTime;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double clipLength;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double fadeInLength;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private double fadeOutLength;

        /// <summary>
        /// The other fields keep their defaults: null strings, false flags and 0.0 times.
        /// </summary>
        public ConvertSettings()
        {
            this.EncodeParams = new EPEncodeParams();
        }

        /// <summary>
        /// Limits the clip to the first MaxDuration of the source, but only when MaxDuration is
        /// positive. For example, 90 s gives ClipStartTime 0 and ClipLength 90. A zero or negative
        /// duration sets no window.
        /// </summary>
        public ConvertSettings(IEncodeParams encodeParams)
        {
            this.EncodeParams = encodeParams;
            TimeSpan maxDuration = encodeParams.MaxDuration;
            TimeSpan timeSpan = default(TimeSpan);
            if (maxDuration > timeSpan)
            {
                if (encodeParams.MaxDuration != TimeSpan.Zero)
                {
                    this.ClipStartTime = 0.0;
                    timeSpan = encodeParams.MaxDuration;
                    this.ClipLength = timeSpan.TotalSeconds;
                }
            }
        }

        /// <summary>
        /// Gives the copy the result of EncodeParams.Clone() rather than the source's own
        /// reference. Every other value is assigned as is.
        /// </summary>
        public ConvertSettings(IConvertSettings source)
        {
            this.EncodeParams = (IEncodeParams)source.EncodeParams.Clone();
            OutputLocation = source.OutputLocation;
            OpenFolderOnComplete = source.OpenFolderOnComplete;
            DeleteOriginalFile = source.DeleteOriginalFile;
            AddToITunes = source.AddToITunes;
            Merge = source.Merge;
            MergedFilename = source.MergedFilename;
            ClipStartTime = source.ClipStartTime;
            ClipLength = source.ClipLength;
            FadeInLength = source.FadeInLength;
            FadeOutLength = source.FadeOutLength;
        }

        /// <summary>
        /// GetAttribute returns an empty string for a missing attribute, so a missing flag or fade
        /// makes bool.Parse or double.Parse throw FormatException. Numbers use the invariant
        /// culture, so "1.5" parses the same under any locale. The clip attributes are optional and
        /// otherwise stay 0.
        /// </summary>
        public ConvertSettings(XmlElement element)
        {
            this.OutputLocation = element.GetAttribute("Output");
            this.OpenFolderOnComplete = bool.Parse(element.GetAttribute("OpenFolderOnComplete"));
            this.DeleteOriginalFile = bool.Parse(element.GetAttribute("DeleteOriginalFile"));
            this.AddToITunes = bool.Parse(element.GetAttribute("AddToITunes"));
            this.Merge = bool.Parse(element.GetAttribute("Merge"));
            this.MergedFilename = element.GetAttribute("MergedFilename");
            if (element.HasAttribute("ClipStartTime"))
            {
                this.ClipStartTime = double.Parse(element.GetAttribute("ClipStartTime"), CultureInfo.InvariantCulture);
            }
            if (element.HasAttribute("ClipLength"))
            {
                this.ClipLength = double.Parse(element.GetAttribute("ClipLength"), CultureInfo.InvariantCulture);
            }
            this.FadeInLength = double.Parse(element.GetAttribute("FadeInLength"), CultureInfo.InvariantCulture);
            this.FadeOutLength = double.Parse(element.GetAttribute("FadeOutLength"), CultureInfo.InvariantCulture);
            XmlElement xmlElement = XmlChildElement.GetOrAppend(element, "EncoderParams");
            // If GetOrAppend yields null, EncodeParams stays null, because this constructor sets
            // no default.
            if (xmlElement != null)
            {
                this.EncodeParams = EPEncodeParams.Load(xmlElement);
            }
        }

        /// <summary>
        /// Flags are written as "True" or "False", which bool.Parse reads back. Fades use the
        /// invariant culture so they round-trip through the XML constructor on any locale.
        /// </summary>
        public void SaveToXml(XmlElement element)
        {
            element.SetAttribute("Output", this.OutputLocation);
            element.SetAttribute("OpenFolderOnComplete", this.OpenFolderOnComplete.ToString());
            element.SetAttribute("DeleteOriginalFile", this.DeleteOriginalFile.ToString());
            element.SetAttribute("AddToITunes", this.AddToITunes.ToString());
            element.SetAttribute("Merge", this.Merge.ToString());
            element.SetAttribute("MergedFilename", this.MergedFilename);
            element.SetAttribute("FadeInLength", this.FadeInLength.ToString(CultureInfo.InvariantCulture));
            element.SetAttribute("FadeOutLength", this.FadeOutLength.ToString(CultureInfo.InvariantCulture));
            XmlElement newChild = XmlChildElement.GetOrAppend(element, "EncoderParams");
            this.EncodeParams.SaveToXml(newChild);
        }

        /// <summary>
        /// The setter is protected, so only constructors and subclasses replace the encode
        /// parameters. Callers change them in place.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get
            {
                return this.encodeParams;
            }
            protected set
            {
                this.encodeParams = value;
            }
        }

        public string OutputLocation
        {
            get
            {
                return this.outputLocation;
            }
            set
            {
                this.outputLocation = value;
            }
        }

        public bool OpenFolderOnComplete
        {
            get
            {
                return this.openFolderOnComplete;
            }
            set
            {
                this.openFolderOnComplete = value;
            }
        }

        public bool DeleteOriginalFile
        {
            get
            {
                return this.deleteOriginalFile;
            }
            set
            {
                this.deleteOriginalFile = value;
            }
        }

        public bool AddToITunes
        {
            get
            {
                return this.addToITunes;
            }
            set
            {
                this.addToITunes = value;
            }
        }

        public bool Merge
        {
            get
            {
                return this.merge;
            }
            set
            {
                this.merge = value;
            }
        }

        public string MergedFilename
        {
            get
            {
                return this.mergedFilename;
            }
            set
            {
                this.mergedFilename = value;
            }
        }

        /// <summary>
        /// Measured in seconds. The IEncodeParams constructor sets this to 0 alongside ClipLength.
        /// </summary>
        public double ClipStartTime
        {
            get
            {
                return this.clipStartTime;
            }
            set
            {
                this.clipStartTime = value;
            }
        }

        /// <summary>
        /// Measured in seconds, as the IEncodeParams constructor fills it from
        /// TimeSpan.TotalSeconds. It stays 0 when not set by a constructor or a caller.
        /// </summary>
        public double ClipLength
        {
            get
            {
                return this.clipLength;
            }
            set
            {
                this.clipLength = value;
            }
        }

        /// <summary>
        /// Stored as given with no range check. The XML constructor requires this attribute to be
        /// present.
        /// </summary>
        public double FadeInLength
        {
            get
            {
                return this.fadeInLength;
            }
            set
            {
                this.fadeInLength = value;
            }
        }

        public double FadeOutLength
        {
            get
            {
                return this.fadeOutLength;
            }
            set
            {
                this.fadeOutLength = value;
            }
        }
    }
}
