/*
 * Holds the properties every demuxed stream shares: id, FourCC, codec name and description,
 * bitrate and length. An instance is filled once, either straight from an IDemuxedStream or by
 * copying another LZM. The protected setters let only this class and its subclasses write these
 * values. The audio and video info classes build on it through their base constructor calls.
 */
using System.Diagnostics;
using Helper.Interfaces;
using OSP.Media.Demux;

namespace A
{
    public class StreamInfo : LZM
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

        /// <summary>
        /// Reads every field straight from the demuxer stream; a narrowing cast drops any high bits
        /// of the bitrate.
        /// </summary>
        public StreamInfo(IDemuxedStream stream)
        {
            this.Id = stream.GetId();
            this.FourCC = stream.GetFourCC();
            this.CodecName = stream.GetCodecName();
            this.CodecDescription = stream.GetCodecDescription();
            this.Bitrate = (int)stream.GetBitrate();
            this.Length = stream.GetLength();
        }

        /// <summary>
        /// Copy constructor: takes every field through source's properties, so Bitrate is copied as
        /// the int that source already holds and is not read or cast again.
        /// </summary>
        public StreamInfo(LZM source)
        {
            this.Id = source.Id;
            this.FourCC = source.FourCC;
            this.CodecName = source.CodecName;
            this.CodecDescription = source.CodecDescription;
            this.Bitrate = source.Bitrate;
            this.Length = source.Length;
        }

        #region LZM Members

        public int Id
        {
            get
            {
                return this.id;
            }
            protected set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// FourCC is kept as the raw 32-bit value with the four code bytes packed together; it is
        /// never turned into text here.
        /// </summary>
        public uint FourCC
        {
            get
            {
                return this.fourCC;
            }
            protected set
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
            protected set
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
            protected set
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
            protected set
            {
                this.bitrate = value;
            }
        }

        /// <summary>
        /// Length is the double returned by GetLength or copied from a source, stored without
        /// rounding or unit conversion.
        /// </summary>
        public double Length
        {
            get
            {
                return this.length;
            }
            protected set
            {
                this.length = value;
            }
        }
        #endregion
    }
}
