/*
 * Adapts a device file provider into TagLib's file abstraction so tags can be parsed from it: the
 * name and every read stream come from the provider, and writing is refused.
 */
using System;
using System.IO;
using TagLib;
using ZALRELIN.Device;

namespace Syromex.Multimedia
{
    public class FileAbstractionProvider : TagLib.File.IFileAbstraction
    {
        private IFileProvider fileSource;

        public FileAbstractionProvider(IFileProvider fileSource)
        {
            this.fileSource = fileSource;
        }

        #region IFileAbstraction 成员

        /// <summary>
        /// The provider's own file name.
        /// </summary>
        public string Name
        {
            get { return fileSource.Name; }
        }

        public System.IO.Stream ReadStream
        {
            // Each access opens a new random-access stream from the provider; TagLib hands it back
            // through CloseStream, which closes it.
            get { return fileSource.OpenRead(FileOptions.RandomAccess); }
        }

        public System.IO.Stream WriteStream
        {
            get { throw new NotSupportedException(); }
        }

        public void CloseStream(System.IO.Stream stream)
        {
            if (stream != null)
                stream.Close();        
        }

        #endregion
    }
}
