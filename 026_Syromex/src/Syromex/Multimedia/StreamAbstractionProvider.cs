/*
 * Exposes an already open stream under a given name as TagLib's read-only file abstraction,
 * handing out the same stream on every read request.
 */
using System;
namespace Syromex.Multimedia
{
    public class StreamAbstractionProvider : TagLib.File.IFileAbstraction
    {
        private string fileName;
        private System.IO.Stream stream;

        public StreamAbstractionProvider(string fileName, System.IO.Stream stream)
        {
            this.fileName = fileName;
            this.stream = stream;
        }

        #region IFileAbstraction 成员

        public string Name
        {
            get { return fileName; }
        }

        public System.IO.Stream ReadStream
        {
            get { return stream; }
        }

        public System.IO.Stream WriteStream
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Leaves the stream open, so whoever passed it in still owns it and can reuse it after
        /// TagLib is done.
        /// </summary>
        public void CloseStream(System.IO.Stream stream)
        {
            
        }

        #endregion
    }
}
