/*
 * Builds a fixed array of audio stream info objects whose positions line up with the source's
 * stream indexes, either by walking a demuxer's stream list or by copying another audio
 * collection. Both indexers read the same array element; the explicit IStreamCollection one
 * returns it typed as LZM.
 */
using System;
using OSP.Media.Demux;
using Helper.Interfaces;

namespace A
{
    public class AudioStreamInfoCollection : IAudioStreamCollection, IStreamCollection
    {
        private NZM[] streams;

        public AudioStreamInfoCollection(IDemuxStreams source)
        {
            // With a null source, count stays zero, so the loop never runs and GetStream is never
            // called on it.
            int count = 0;

            if (source != null)
                count = source.GetCount();

            this.streams = HGN.I(count);
            for (int i = 0; i < count; i++)
            {
                IDemuxedStream stream = source.GetStream(i);
                MediaStreamType streamType = stream.GetStreamType();

                // Only streams of type MediaStreamType.Audio get an entry; every other index keeps its default
                // null.
                if (streamType != MediaStreamType.Audio)
                    continue;

                IntPtr infoPtr = stream.GetAudioFormat();

                // PtrToStructure copies the native format pointer into a managed structure of the
                // type returned by IGN.I(), and JGN.I turns that result into the
                // AudioStreamFormat.
                AudioStreamFormat audioInfo = JGN.I(System.Runtime.InteropServices.Marshal.PtrToStructure(infoPtr, Type.GetTypeFromHandle(IGN.I())));
                this.streams[i] = new AudioStreamInfo(stream, audioInfo);
            }
        }

        public AudioStreamInfoCollection(IAudioStreamCollection source)
        {
            int count = 0;

            count = source.Count;
            this.streams = HGN.I(count);
            // Null entries in source stay null here, so indexes keep matching the source.
            for (int i = 0; i < count; i++)
                if (source[i] != null)
                    this.streams[i] = new AudioStreamInfo(source[i]);
        }

        #region IAudioStreamCollection Members

        public int Count
        {
            get
            {
                return (int)GGN.I(this.streams);
            }
        }

        LZM IStreamCollection.this[int index]
        {
            get
            {
                return this.streams[index];
            }
        }

        public NZM this[int index]
        {
            get
            {
                return this.streams[index];
            }
        }
        #endregion
    }
}
