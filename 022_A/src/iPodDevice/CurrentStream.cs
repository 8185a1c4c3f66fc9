/*
 * Adapts one open Stream and a name to TagLib's IFileAbstraction: reads and writes share that
 * stream, and CloseStream does nothing, so the stream stays open for its owner.
 */
using TagLib;
using System.IO;
using Syromex.Multimedia.MediaInfo;

namespace iPodDevice
{
    internal class CurrentStream : TagLib.File.IFileAbstraction
    {
      
        private string iName;
        private Stream iRWStream;

        public CurrentStream(string name, Stream stream)
        {
            iName = name;
            iRWStream = stream;
        }

        public string Name
        {
            get { return iName; }
        }

        public Stream ReadStream
        {
            get { return iRWStream; }
        }

        public Stream WriteStream
        {
            get { return iRWStream; }
        }

        public void CloseStream(Stream stream)
        {
        }
    }
}
