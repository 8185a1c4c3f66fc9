/*
 * Describes one subtitle stream, filled once at construction from a raw IDemuxedStream, an
 * ISubtitleStream, or another ISubtitleStreamInfo. It does not derive from StreamInfo; instead it
 * keeps its own copies of the shared fields plus the sub-picture type and language, all with
 * private setters. Every constructor sets Bitrate to 0 and Length to 0.0 whatever the source
 * holds. Only the copy constructor sets CodecDescription, so the other two leave it null.
 */
using System.Diagnostics;
using Helper.Interfaces;
using OSP.Media.Demux;

namespace A
{
    public class SubtitleStreamInfo : ISubtitleStreamInfo, LZM
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int id;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private uint fourCC;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string codecName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string codecDescription;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int bitrate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private double length;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private SubPicType subPicType;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string language;

        /// <summary>
        /// Used when no ISubtitleStream is available for the stream, so the sub-picture type has to
        /// be worked out from the demuxer's stream type below.
        /// </summary>
        public SubtitleStreamInfo(IDemuxedStream stream)
        {
            this.Id = stream.GetId();
            this.FourCC = stream.GetFourCC();
            this.CodecName = stream.GetCodecName();
            this.Bitrate = 0;
            this.Length = 0.0;
            this.Language = stream.GetLanguage();

            MediaStreamType streamType = stream.GetStreamType();
            // Only MediaStreamType.DB maps to SubPicType.AB; MediaStreamType.CB and every other type map to SubPicType.Z.
            switch (streamType)
            {
                case MediaStreamType.DB:
                    this.SubPicType = SubPicType.AB;
                    break;

                case MediaStreamType.CB:
                    this.SubPicType = SubPicType.Z;
                    break;

                default:
                    this.SubPicType = SubPicType.Z;
                    break;
            }
        }

        /// <summary>
        /// Takes the sub-picture type directly from GetSubPicType instead of mapping the stream
        /// type, so any SubPicType value the source reports is kept.
        /// </summary>
        public SubtitleStreamInfo(ISubtitleStream subtitleInfo)
        {
            this.Id = subtitleInfo.GetId();
            this.FourCC = subtitleInfo.GetFourCC();
            this.CodecName = subtitleInfo.GetCodecName();
            this.Bitrate = 0;
            this.Length = 0.0;
            this.Language = subtitleInfo.GetLanguage();
            this.SubPicType = subtitleInfo.GetSubPicType();
        }

        /// <summary>
        /// Copy constructor: Bitrate and Length are reset to zero rather than copied, which keeps
        /// them equal to what the other two constructors give.
        /// </summary>
        public SubtitleStreamInfo(ISubtitleStreamInfo source)
        {
            this.Id = source.Id;
            this.FourCC = source.FourCC;
            this.CodecName = source.CodecName;
            this.CodecDescription = source.CodecDescription;
            this.Bitrate = 0;
            this.Length = 0.0;
            this.Language = source.Language;
            this.SubPicType = source.SubPicType;
        }


        #region ISubtitleStreamInfo Members

        public int Id
        {
            get
            {
                return this.id;
            }
            private set
            {
                this.id = value;
            }
        }

        public uint FourCC
        {
            get
            {
                return this.fourCC;
            }
            private set
            {
                this.fourCC = value;
            }
        }

        public string CodecName
        {
            get
            {
                return this.codecName;
            }
            private set
            {
                this.codecName = value;
            }
        }

        public string CodecDescription
        {
            get
            {
                return this.codecDescription;
            }
            private set
            {
                this.codecDescription = value;
            }
        }

        public int Bitrate
        {
            get
            {
                return this.bitrate;
            }
            private set
            {
                this.bitrate = value;
            }
        }

        public double Length
        {
            get
            {
                return this.length;
            }
            private set
            {
                this.length = value;
            }
        }

        /// <summary>
        /// SubPicType is whatever the chosen constructor set; for a raw demuxer stream it can only
        /// be SubPicType.AB or SubPicType.Z.
        /// </summary>
        public SubPicType SubPicType
        {
            get
            {
                return this.subPicType;
            }
            private set
            {
                this.subPicType = value;
            }
        }

        /// <summary>
        /// Language comes from GetLanguage or the copied source and is stored as given, null
        /// included.
        /// </summary>
        public string Language
        {
            get
            {
                return this.language;
            }
            private set
            {
                this.language = value;
            }
        }
        #endregion
    }
}
