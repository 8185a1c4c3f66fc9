/*
 * Builds an array of subtitle info objects, one per source position, either from a demuxer's
 * stream list or by copying another subtitle collection. In the demuxer case every position gets
 * an object, even for streams that are not subtitles, since no stream type is checked.
 */
using OSP.Media.Demux;
using Helper.Interfaces;

namespace A
{
    public class SubtitleStreamInfoCollection : ISubtitleStreamCollection, IStreamCollection
    {
        private ISubtitleStreamInfo[] streams;

        public SubtitleStreamInfoCollection(IDemuxStreams source)
        {
            int count = 0;

            if (source != null)
                count = source.GetCount();

            this.streams = LGN.I(count);
            for (int i = 0; i < count; i++)
            {
                IDemuxedStream stream = source.GetStream(i);
                ISubtitleStream subtitleInfo = MGN.I(stream);

                // When MGN.I gives no ISubtitleStream, the raw-stream constructor is used instead,
                // and it derives the sub-picture type from the stream type.
                if (subtitleInfo != null)
                    this.streams[i] = new SubtitleStreamInfo(subtitleInfo);

                else
                    this.streams[i] = new SubtitleStreamInfo(stream);
            }
        }

        public SubtitleStreamInfoCollection(ISubtitleStreamCollection source)
        {
            int count = 0;

            count = source.Count;
            this.streams = LGN.I(count);

            for (int i = 0; i < count; i++)
                this.streams[i] = new SubtitleStreamInfo(source[i]);
        }

        #region ISubtitleStreamCollection Members

        public int Count
        {
            get
            {
                return (int)KGN.I(this.streams);
            }
        }

        LZM IStreamCollection.this[int index]
        {
            get
            {
                return this.streams[index];
            }
        }


        public ISubtitleStreamInfo this[int index]
        {
            get
            {
                return this.streams[index];
            }
        }
        #endregion
    }
}
